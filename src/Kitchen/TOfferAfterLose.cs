/*
 * Window type for the after-lose offer; ShowAction1010 opens it by this type.
 */
namespace Kitchen
{
    public class TOfferAfterLose : Engine.Window
	{
		public TOfferAfterLose(Engine.IWindowModel model, Engine.IWindowView view, Engine.IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
