/*
 * Forwards each button press from the buy-item view to the matching model action; init must run
 * first because it stores the model cast to IBuyItemModel.
 */
using Engine;

namespace Kitchen {
	public class BuyItemPresenter : IBuyItemPresenter {
		IBuyItemModel _model;

		public IBuyItemModel model {
			get { return _model; }
		}

		public void init(IWindowModel model, IWindowView view) {
			_model = (IBuyItemModel)model;
		}

		public void destroy() {
		}

		public void buyPremiumPressed() {
			_model.buyPremium();
		}

		public void buyPressed() {
			_model.buy();
		}

		public void askPressed() {
			_model.ask();
		}

		public void closePressed() {
			_model.close();
		}
	}
}
