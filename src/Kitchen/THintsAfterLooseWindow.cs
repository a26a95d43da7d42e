/*
 * Window that ties together the model, view and presenter of the hint popup shown after a loss.
 */
using Engine;

namespace Kitchen
{
    public class THintsAfterLooseWindow : Window
    {
        public THintsAfterLooseWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter)
          : base(model, view, presenter)
        {
        }
    }
}
