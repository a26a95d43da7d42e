/*
 * Passes its model, view and presenter unchanged to the Window base.
 */
namespace Kitchen
{
	using Engine;
	public class PauseWindow : Window
	{
		public PauseWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) :
			base(model, view, presenter) 
		{ }
	}
}
