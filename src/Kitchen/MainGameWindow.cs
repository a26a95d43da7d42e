using Engine;

namespace Kitchen {
	/// <summary>
	/// Window type for the main game screen; it adds nothing to the base.
	/// </summary>
	public class MainGameWindow : Window {
		public MainGameWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter) {
		}
	}
}
