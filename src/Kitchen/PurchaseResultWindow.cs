/*
 * Passes its model, view and presenter unchanged to the Window base.
 */
namespace Kitchen
{
	using Engine;
	public class PurchaseResultWindow : Window
	{
		public PurchaseResultWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) :
			base(model, view, presenter)
		{ }
	}
}
