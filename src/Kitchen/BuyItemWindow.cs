/*
 * Window that joins the buy-item model, view and presenter through the base constructor.
 */
using Engine;
using Zenject;

namespace Kitchen {
	public class BuyItemWindow : Window {
		public BuyItemWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter) {
		}
	}
}
