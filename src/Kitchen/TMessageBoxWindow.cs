/*
 * Window subclass with no own logic; model, view and presenter go to the base.
 */
namespace Kitchen
{
	using Engine;

	public class TMessageBoxWindow : Window
	{
		public TMessageBoxWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
