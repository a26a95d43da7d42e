/*
 * Runs the daily bonus popup. setData reads the current day number from the server JSON and builds
 * the day list from the daily XML group that fits the user's level. It sends that list to the
 * presenter through OnChanged, then calls the server when logged in, grants the SDailyLocation
 * bonus and saves the local user. The current day's reward is added to the in-game user when the
 * player either receives it or closes the window; both paths also close it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Engine;
using Engine.Impl.UI.C;
using Kitchen.Sound;
using LitJson;
using Net;
using Server;
using Social;
using UnityEngine;
using app;
using kitchenLib;
using uiLib;
using utils;
using Xmls;
using Zenject;

namespace Kitchen {
	public class DailyBonusModel : IDailyBonusModel {
		private readonly IUIManager _uiManager;
		[Inject] private readonly ILog				_log;
		[Inject] private readonly ILibrary _library;
		[Inject]
		private readonly IServerFacade _serverFacade;
		[Inject] 
		private readonly ISocialManager _socManager;
		[Inject] 
		private readonly FlashVars _flashVars;
		public string error { get; private set; }

		public Action<string, object, object> OnChanged { get; set; }

		private List<DailyBonusItemData> _dailyBonusItems = new List<DailyBonusItemData>();
		private int _currentDayId;
		private DailyBonusItemData _currentDayItem;
		public DailyBonusModel(IUIManager uiManager) {
			_uiManager = uiManager;
		}

		public void init() {
		}

		/// <summary>
		/// OnChanged must already be subscribed, because this is the only place the notification
		/// fires. parseData runs first so the list it sends is already filled.
		/// </summary>
		public void setData(JsonData dailyBonusData) {
			_currentDayId = (int)dailyBonusData["d"];
			parseData();

			WindowModelHelper.safeCall(OnChanged, "initDailyBonus", dailyBonusData, _dailyBonusItems);
			if (_socManager.socialNetwork.isLoggedIn()) {
				_serverFacade.dailyBonus(null, null);
			}
			
			SDailyLocation svd = new SDailyLocation();
			svd.giveBonus();
			LocalServer.instance.user.save();
		}

		private void parseData() {
			XmlNode dailyShikXlm = null;
			XmlNode dailyGroups = Game.instance.gameXML["daily"];
			XmlNodeList groups = dailyGroups.SelectNodes("group");
			foreach (XmlNode node in groups) {
				// The first group whose levelStart..levelEnd range contains the user level wins.
				// Once the level reaches maxLevelCount, every non-matching group is kept as a
				// fallback, so the last such group is used. Example: groups 1-10 and 11-20, level
				// 30 with a max of 30, selects 11-20.
				if (Game.instance.user.level >= node.attrAsInt("levelStart") && Game.instance.user.level <= node.attrAsInt("levelEnd")) {
					dailyShikXlm = node;
					break;
				} 
				else if (Game.instance.user.level >= Game.instance.user.maxLevelCount) {
					dailyShikXlm = node;
				}
			}

			// Each child node of the chosen group is one day, with id, item and count attributes.
			foreach (XmlNode node in dailyShikXlm) {
				int dayId = node.attrAsInt("id");
				string dayItemId = string.Empty;
				int dayItemCount = 0;
				string t = string.Empty;
				t = node.OuterXml;
				dayItemId = node.attrAsString("item");
				dayItemCount = node.attrAsInt("count");
				_dailyBonusItems.Add(new DailyBonusItemData { dayId = dayId, dayItemId = dayItemId, dayItemCount = dayItemCount, dayItemSprite = getSprite(dayItemId)});
			}
			
			// Stays null when no day id equals the server's day; updateUser then grants nothing.
			_currentDayItem = _dailyBonusItems.Find(x => x.dayId == _currentDayId);
		}

		/// <summary>
		/// Tries the "id"-prefixed library path first, then the bare key: item "gold" checks
		/// "idgold", then "gold". A missing sprite logs a warning and returns an empty Sprite.
		/// </summary>
		private Sprite getSprite(string item) {
			Sprite se = _library.isPathAvailable("id" + item)
				? _library.createObject<Sprite>("id" + item)
				: _library.createObject<Sprite>(item);
			if (!se) {
				UnityEngine.Debug.LogWarningFormat("DailyBonusModel , getSprite item = {0}", item);
				return new Sprite();
			}

			return kitchenLib.uiLib.ItemIcon.getIcon(se);
		}

		/// <summary>
		/// Clears the stored "da" flag and, only when logged in, optionally posts to the wall. The
		/// reward is granted either way.
		/// </summary>
		private void onTakeAward(bool isShare) {
			// Rewrites the stored flag only when one exists; it sets the flag to false and saves
			// it asynchronously.
			JsonData dailyNotReceived = (JsonData)LocalDataManager.getDataByKey(string.Empty, "da");
			if (dailyNotReceived != null) {
				dailyNotReceived = false;
				Dictionary<string, object> data = new Dictionary<string, object>();
				data.Add("da", dailyNotReceived);
				LocalDataManager.asyncDataUpdate(string.Empty, "da", data);
			}
			if (_socManager.socialNetwork.isLoggedIn()) {
				if (isShare) {
					WallPostData postData = new WallPostData() {
						link = _flashVars.getVar(FlashVars.STAT_URL)
								+ Game.instance.getText("DAILY_BONUS_PUBLISH_HTML_URL_MOBILE"),
						linkDescription = Game.instance.getText("DAILY_BONUS_PUBLISH_TEXT"),
						linkCaption = Game.instance.getText("HEAD_DAILY_BONUS")
					};
					// The analytics event is posted whatever result the callback receives.
					_socManager.socialNetwork.wallPost(postData,
						delegate(bool b) { analytics.DevToDevController.postEvent("typeFbPost10"); });
				}
			}
			
			updateUser();
			_uiManager.closeWindow(this);
		}

		/// <summary>
		/// Maps item keys to user fields: "money", "gold", "900" for star keys and "999" for
		/// energy. Any other key is parsed as an inventory item id whose count grows by the amount.
		/// A non-numeric key makes Convert.ToInt32 throw.
		/// </summary>
		private void updateUser() {
			if (_currentDayItem == null) {
				return;
			}
			if (_currentDayItem.dayItemId == "money") {
				Game.instance.user.money += _currentDayItem.dayItemCount;
			}
			else if (_currentDayItem.dayItemId == "gold") {
				Game.instance.user.gold += _currentDayItem.dayItemCount;
			}
			else if (_currentDayItem.dayItemId == "900") {
				Game.instance.user.starKeys += _currentDayItem.dayItemCount;
			}
			else if (_currentDayItem.dayItemId == "999") {
				Game.instance.user.energy += _currentDayItem.dayItemCount;
			}
			else {
				Game.instance.user.items.find(Convert.ToInt32(_currentDayItem.dayItemId)).count += _currentDayItem.dayItemCount;
			}
		}
		
		/// <summary>
		/// Closing without receiving still grants the day's reward.
		/// </summary>
		public void close() {
			updateUser();
			_uiManager.closeWindow(this);
		}

		public void receive(bool isShare) {
			onTakeAward(isShare);
		}

		public void destroy() {
		}
	}
}
