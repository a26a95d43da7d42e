/*
 * Window model for buying one item. setData stores the item and the mode flags (in-level, premium,
 * keys) and raises OnChanged. The buy actions check the user's balance before acting. A purchase
 * the user can pay for closes the window with BUY or BUY_PREMIUM. One they can't afford is
 * reported as NOT_ENOUGH_MONEY through sendWindowResult instead of closeWindow. ask and close skip
 * the balance check and close with ASK or CANCEL.
 */
using System;
using Engine;
using itemsLib;
using LbConst;
using Left;
using Models;
using Purchases;
using Xmls;
using app;
using UnityEngine;
using Zenject;
using utils;

namespace Kitchen {
	public class BuyItemModel : IBuyItemModel {
		public const int MAX_FREE_GIFT_LEVEL = 9;

		readonly IUIManager _uiManager;
		readonly ILog _log;

		public ItemData itemData;

		bool _useItem;

		bool _premiumItem;
		bool _buyingInLevel;
		bool _buyingKeys;

		/// <summary>
		/// Carries the outcome string to whoever receives the window result; every Result this
		/// model creates leaves item null.
		/// </summary>
		public class Result {
			public const string CANCEL = "RESULT_CANCEL";
			public const string BUY_PREMIUM = "BUY_PREMIUM";
			public const string BUY = "BUY";
			public const string ASK = "ASK";
			public const string NOT_ENOUGH_MONEY = "NOT_ENOUGH_MONEY";

			public readonly string type;
			public readonly MItem item;

			public Result(string type, MItem item = null) {
				this.type = type;
				this.item = item;
			}
		}

		public BuyItemModel(IUIManager uiManager, ILog log) {
			_uiManager = uiManager;
			_log = log;
		}

		public Action<string, object, object> OnChanged { get; set; }

		public bool useItem {
			get { return _useItem; }
		}

		public bool premiumItem {
			get { return _premiumItem; }
		}

		public bool buyingInLevel {
			get { return _buyingInLevel; }
		}

		public bool buyingKeys {
			get { return _buyingKeys; }
		}

		public void init() {
		}

		public void destroy() {
		}

		/// <summary>
		/// Must run before the view's Start reads itemData and the flags. OnChanged gets an empty
		/// field name and null values, which signals a change of the whole data rather than of one
		/// named field.
		/// </summary>
		public void setData(ItemData itemData, bool buyInLevel=false, bool premium=false, bool buyKeys=false) {
			this.itemData = itemData;
			_buyingInLevel = buyInLevel;
			_premiumItem = premium;
			_buyingKeys = buyKeys;
			this.safeCall(OnChanged, string.Empty, null, null);
		}

		/// <summary>
		/// Uses the same balance check as buy and differs only in the result type it closes with.
		/// </summary>
		public void buyPremium() {
			if (enoughCurrency()) {
				_uiManager.closeWindow(this, new Result(Result.BUY_PREMIUM));
			} else {
				_uiManager.sendWindowResult(this, new Result(Result.NOT_ENOUGH_MONEY));
			}
		}

		public void buy() {
			if (enoughCurrency()) {
				_uiManager.closeWindow(this, new Result(Result.BUY));
			} else {
				_uiManager.sendWindowResult(this, new Result(Result.NOT_ENOUGH_MONEY));
			}
		}

		public void ask() {
			_uiManager.closeWindow(this, new Result(Result.ASK));
		}

		/// <summary>
		/// Each currency is checked only when its price is above 0. Example: money price 5, gold
		/// price 0, user money 3 gives needMoney true, so the result is false. Null itemData counts
		/// as unaffordable.
		/// </summary>
		bool enoughCurrency() {
			if (itemData == null) {
				return false;
			}

			var needMoney = itemData.money > 0 && (app.Game.instance.user.money < itemData.money);
			var needGold = itemData.gold > 0 && (app.Game.instance.user.gold < itemData.gold);
			return !needMoney && !needGold;
		}

		public void close() {
			_uiManager.closeWindow(this, new Result(Result.CANCEL));
		}
	}
}
