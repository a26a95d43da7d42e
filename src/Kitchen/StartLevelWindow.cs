/*
 * Window subclass that passes its model, view and presenter to the base.
 */
using Engine;

namespace Kitchen
{
	public class StartLevelWindow : Window 
	{
		public StartLevelWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) 
			: base(model, view, presenter) {}
	}
}
