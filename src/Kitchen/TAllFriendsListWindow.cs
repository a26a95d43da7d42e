/*
 * Window binding the friend picker's model, view and presenter.
 */
using Engine;

namespace Kitchen {
	public class TAllFriendsListWindow: Window {
		public TAllFriendsListWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter)
			: base(model, view, presenter) {}
	}
}
