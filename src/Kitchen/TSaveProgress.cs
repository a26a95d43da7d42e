/*
 * Passes its model, view and presenter unchanged to the Window base.
 */
namespace Kitchen
{
	using Engine;
	public class TSaveProgress : Window
	{
		public TSaveProgress(IWindowModel model, IWindowView view, IWindowPresenter presenter) :
			base(model, view, presenter)
		{ }
	}
}
