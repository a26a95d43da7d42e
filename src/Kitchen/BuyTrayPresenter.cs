/*
 * Presenter for the tray purchase window. It keeps the model and the view cast to concrete types,
 * forwards close and buy presses to the model, and builds display strings from localization and
 * the item XML.
 */
using Engine;
using Engine.Localization;
using Engine.Bindings;
using app;
using itemsLib;
using Models;
using Engine.Utility;
using utils;

namespace Kitchen {
	public class BuyTrayPresenter : IBuyTrayPresenter {
		readonly ILocalization _localization;

		IBuyTrayModel _model;
		BuyTrayView _view;

		public BuyTrayPresenter(ILocalization localization) {
			_localization = localization;
		}

		public void init(IWindowModel model, IWindowView view) {
			_model = (IBuyTrayModel)model;
			_view = (BuyTrayView)view;
		}

		public void destroy() {
		}

		public void closePressed() {
			_model.close();
		}

		public void buyPressed() {
			_model.buy();
		}

		public string description {
			get {
				// The two localized info lines are joined with one space into a single
				// description.
				return _localization["SHOP_3_ITEM_CARRY_INFO_1"] + " " + _localization["SHOP_3_ITEM_CARRY_INFO_2"];
			}
		}

		/// <summary>
		/// Returns the raw money attribute text, while the model parses the same attribute as an
		/// int for its balance check.
		/// </summary>
		public string price {
			get {
				return _model.item.itemXML.attrAsString("money");
			}
		}
	}
}
