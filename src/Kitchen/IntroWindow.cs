/*
 * Joins the intro model, view and presenter into a window through the base Window constructor and
 * adds nothing of its own.
 */
using Engine;

namespace Kitchen
{
    public class IntroWindow : Window
    {
        public IntroWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter)
            : base(model, view, presenter)
        {
        }
    }
}
