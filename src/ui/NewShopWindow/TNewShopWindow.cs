/*
 * Window type that joins the new shop model, view and presenter without extra behavior.
 */
using Kitchen;

namespace ui.NewShopWindow
{
	public class TNewShopWindow : Engine.Window
	{
		public TNewShopWindow(Engine.IWindowModel model, Engine.IWindowView view, Engine.IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
