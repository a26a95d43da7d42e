/*
 * Passes its model, view and presenter unchanged to the Window base.
 */
namespace Kitchen
{
	using Engine;

	public class TRateUSWindow : Window
	{
		public TRateUSWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) :
			base(model, view, presenter)
		{ }
	}
}
