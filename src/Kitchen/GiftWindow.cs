/*
 * Window that joins the gift model, view and presenter through the base constructor.
 */
using Engine;

namespace Kitchen
{
    public class GiftWindow : Window
    {
        public GiftWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
        {

        }
    }
}
