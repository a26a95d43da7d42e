/*
 * Window joining the chest-open model, view and presenter through the base constructor.
 */
using Endless;
using Games.Endless;
using Engine;

namespace Kitchen {
	public class ChestOpenWindow : Window {
		public ChestOpenWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter) {
		}
	}
}
