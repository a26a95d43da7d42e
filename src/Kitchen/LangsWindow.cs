/*
 * Joins the language picker's model, view and presenter into a window through the base Window
 * constructor.
 */
using Engine;

namespace Kitchen
{
    public class LangsWindow : global::Engine.Window
    {
        public LangsWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter)
            : base(model, view, presenter)
        {
        }
    }
}
