/*
 * Window passing its model, view and presenter straight to the base constructor.
 */
using Engine;
using Zenject;

namespace Kitchen {

	public class TBuyThreeItemCarry : Window {
		public TBuyThreeItemCarry(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter) {
		}
	}
}
