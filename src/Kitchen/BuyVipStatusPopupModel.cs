/*
 * Window model for the VIP subscription popup. init picks the subscription payment entry and
 * subscribes to purchase successes. buyVip closes the popup and starts the store purchase. A
 * success whose product id matches the one bought refreshes the top panel and opens the VIP usage
 * window. onSubscriptionSuccess applies the entry's reward attributes to the user's VIP state.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Engine;
using LitJson;
using Zenject;
using app;
using Platform;
using UnityEngine;
using utils;
using Xmls;
using Purchases;

namespace Kitchen {
	public class BuyVipStatusPopupModel : IBuyVipStatusPopupModel {
		[Inject]
		readonly IUIManager _uiManager;

		[Inject]
		readonly ILog _log;

		[Inject]
		readonly PaymentsXmlWrapper _paymentsXml;

		[Inject]
		readonly IPurchasesManager _purchasesManager;

		XmlNode _buyingItemInfo;
		const string KEY_SUBSCRIPTION = "subscription";
		const string KEY_REWARD_UNLIMITED_ENERGY = "unlimit";
		const string KEY_REWARD_BOOST_DISCOUNT = "boost_discount";

		string _productId = string.Empty;

		public BuyVipStatusPopupModel(IUIManager uiManager, ILog log) {
			_uiManager = uiManager;
			_log = log;
		}

		public Action<string, object, object> OnChanged { get; set; }

		public void init() {
			List<XmlNode> pays = _paymentsXml.getPayments();
			// Picks the first payment whose type is subscription and whose purchase_type is "c";
			// with no match _buyingItemInfo stays null.
			_buyingItemInfo = pays.Find(x => x.attrAsString("type") == KEY_SUBSCRIPTION  && x.attrAsString("purchase_type") == "c");
			_purchasesManager.onPurchaseSucceeded.AddListener(OnSucceededListner);

		}

		public void close() {
			_uiManager.closeWindow(this, null);
		}

		/// <summary>
		/// The window closes before the purchase starts. The product id is read from purchase_id
		/// once, then reused on later calls. Nothing is bought when the attribute is missing.
		/// </summary>
		public void buyVip() {
			_uiManager.closeWindow(this, null);
			if (_buyingItemInfo.hasOwnProperty("purchase_id")) {
				if (string.IsNullOrEmpty(_productId)) {
					_productId = _buyingItemInfo.attrAsString("purchase_id");
				}

				_purchasesManager.Buy(_productId);
			}
		}

		/// <summary>
		/// Ignores successes for other products, including all of them before buyVip has set
		/// _productId.
		/// </summary>
		void OnSucceededListner(string productId, string transactionID, bool isSandbox) {
			if (_productId == productId) {
				TUpPanel.instance.updateTexts();
				_uiManager.showWindow(typeof(TUseVipStatus));
			}
		}

		/// <summary>
		/// unlimit adds its value to the user's unlimited energy time, stores it as a string under
		/// "h" and restarts the VIP timer. boost_discount is stored under "e", which the buy-item
		/// view reads as a percentage discount.
		/// </summary>
		void onSubscriptionSuccess(object e = null) {
			if (_buyingItemInfo != null) {
				Debug.Log(_buyingItemInfo.OuterXml);
				var reward = _buyingItemInfo.findChild(node => node.Name == "reward");
				Debug.Log(reward.OuterXml);
				if (reward != null) {
					if (reward.hasOwnProperty(KEY_REWARD_UNLIMITED_ENERGY)) {
						var durationUnlimit = reward.attrAsInt(KEY_REWARD_UNLIMITED_ENERGY);
						app.Game.instance.user.unlimitedEnergyTime += durationUnlimit;
						TUpPanel.instance.updateTexts();

						app.Game.instance.user.vipStatusInfo["h"] = durationUnlimit.ToString();
						TVipStatus.instance.setNewTime(durationUnlimit);
					}
					if (reward.hasOwnProperty(KEY_REWARD_BOOST_DISCOUNT)) {
						var boostDiscount = reward.attrAsInt(KEY_REWARD_BOOST_DISCOUNT);
						app.Game.instance.user.vipStatusInfo["e"] = boostDiscount;
					}
				}
				_uiManager.showWindow(typeof(TUseVipStatus));
			}
		}

		public void destroy() {

		}
	}
}
