/*
 * Joins the dev-console model, view and presenter into one engine window.
 */
using Engine;
using Engine.Impl.UI.C;

namespace Kitchen {
	public class DevConsolePopupWindow : Window {
		public DevConsolePopupWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter) {
		}
	}
}
