/*
 * Joins the cookie-shape model, view and presenter into one engine window.
 */
using Engine;
using Engine.Impl.UI.C;

namespace Kitchen {
	public class CookiesShapePopup : Engine.Window {
		public CookiesShapePopup(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter) {
		}
	}
}
