/*
 * Window type that joins the no-connection model, view and presenter, adding nothing to the base
 * Window.
 */
namespace Kitchen
{
    public class NoConnectionWindow : Engine.Window
	{
        public NoConnectionWindow(Engine.IWindowModel model, Engine.IWindowView view, Engine.IWindowPresenter presenter) : 
            base(model, view, presenter)
        {
        }
	}
}
