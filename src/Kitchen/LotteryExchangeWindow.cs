/*
 * Joins the lottery exchange model, view and presenter into a window through the base Window
 * constructor.
 */
using Engine;

namespace Kitchen
{
    public class LotteryExchangeWindow : Window
    {
        public LotteryExchangeWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter)
            : base(model, view, presenter)
        {
        }
    }
}
