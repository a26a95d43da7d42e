/*
 * Forwards the VIP popup's close and buy actions to the model stored by init and exposes that
 * model.
 */
using Engine;

namespace Kitchen {
	public class BuyVipStatusPopupPresenter : IBuyVipStatusPopupPresenter {
		IBuyVipStatusPopupModel _model;

		public void init(IWindowModel model, IWindowView view) {
			_model = (IBuyVipStatusPopupModel)model;
		}

		public IBuyVipStatusPopupModel model {
			get {
				return _model;
			}
		}

		public void closePressed() {
			_model.close();
		}

		public void buyVip() {
			_model.buyVip();
		}

		public void destroy() {
			
		}
	}
}
