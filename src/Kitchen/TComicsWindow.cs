/*
 * An empty window subtype whose constructor only forwards model, view and presenter to
 * Engine.Window.
 */
namespace Kitchen
{
    public class TComicsWindow : Engine.Window
    {
        public TComicsWindow(Engine.IWindowModel model, Engine.IWindowView view, Engine.IWindowPresenter presenter)
            : base(model, view, presenter)
        {

        }

    }

}
