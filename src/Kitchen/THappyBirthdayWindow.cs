/*
 * Window type for the birthday greeting, passing its model, view and presenter to the base Window.
 */
using Engine;

namespace Kitchen
{
	public class THappyBirthdayWindow : Window
	{
		public THappyBirthdayWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
