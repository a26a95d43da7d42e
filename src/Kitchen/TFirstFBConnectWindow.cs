/*
 * Window that joins the first social-login model, view and presenter by passing them to the base
 * Window constructor.
 */
using Engine;

namespace Kitchen
{
    public class TFirstFBConnectWindow : Window
    {
        public TFirstFBConnectWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : 
            base(model, view, presenter)
        {
        }
    }
}
