/*
 * Window type that joins the after-bank offer model, view and presenter with no behavior of its
 * own.
 */
namespace Kitchen
{
    public class TOfferAfterBank : Engine.Window
    {
        public TOfferAfterBank(Engine.IWindowModel model, Engine.IWindowView view, Engine.IWindowPresenter presenter) : base(model, view, presenter)
        {
        }
    }
}
