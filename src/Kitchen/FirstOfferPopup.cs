/*
 * Joins the first-offer model, view and presenter into a window by passing them to the base
 * Window.
 */
using Engine;

namespace Kitchen
{
    public class FirstOfferPopup : Window
    {
        public FirstOfferPopup(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
        {
        }
    }
}
