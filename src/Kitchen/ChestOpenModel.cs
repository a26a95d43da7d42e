/*
 * Window model for opening a chest. setData stores the chest and publishes its rewards, which must
 * happen before close or addReward run. close asks the server for the reward. Only on success does
 * it mark the chest complete and add every reward to the user before closing. On failure it only
 * closes. shareResult sends a chest notification to one random friend.
 */
using Endless;
using Engine;
using Engine.Localization;
using Engine.Utility;
using Games.Endless;
using mapLib;
using Models;
using Social;
using Left;
using Net;
using app;
using kitchenLib.heroLib;
using LbConst;
using itemsLib;
using Quests;
using UnityEngine;
using System;
using System.Collections.Generic;
using utils;

namespace Kitchen {
	public class ChestOpenModel : IChestOpenModel {
		readonly IUIManager _uiManager;
		readonly ISocialManager _socialManager;
		readonly ILocalization _localization;
		readonly IServerFacade _serverFacade;
		readonly IMUser _user;
		readonly ILog _log;

		Chest _chest;

		public Action<string, object, object> OnChanged { get; set; }

		public ChestOpenModel(IUIManager uiManager, ISocialManager socialManager, ILocalization localization, IServerFacade serverFacade, IMUser user, ILog log) {
			_uiManager = uiManager;
			_socialManager = socialManager;
			_localization = localization;
			_serverFacade = serverFacade;
			_user = user;
			_log = log;
		}

		public void init() {
		}

		/// <summary>
		/// Both the success and the failure callbacks close the window, but only success grants
		/// rewards.
		/// </summary>
		public void close() {
			_serverFacade.getChestReward(res => {
				_chest.complete();
				addReward();
				_uiManager.closeWindow(this);
			}, s => {
				_uiManager.closeWindow(this);
			}, _chest.id);
		}

        /// <summary>
        /// Joins the uids of app friends and online non-app friends. With none it sends nothing.
        /// Next(0, n) picks an index from 0 to n-1, so 3 friends give 0, 1 or 2. The index is
        /// chosen before the online check runs.
        /// </summary>
        public void shareResult() {
			List<string> ids = new List<string>();

			if (Game.instance.user.appFriends != null && Game.instance.user.appFriends.Count > 0) {
				foreach (var user in Game.instance.user.appFriends) {
					ids.Add(user.uid);
				}
			}

			if (Game.instance.user.noAppFriendsOnline != null && Game.instance.user.noAppFriendsOnline.Count > 0) {
				foreach (var user in Game.instance.user.noAppFriendsOnline) {
					ids.Add(user.uid);
				}
			}

			if (ids.Count == 0)
				return;
		    var random = new System.Random();
		    int randId = random.Next(0, ids.Count);
			OnlineChecker.checkOnline(() => {
				IEnumerable<string> toIds = new string[]{ids[randId]};
				_socialManager.socialNetwork.sendNotification(string.Empty, Game.instance.getText("CHEST_NOTIFICATION"), toIds, string.Empty, friendNotificationHandler);
			}, true);
		}

		void friendNotificationHandler(string arg1, string[] arg2) {
			_log.logWarning(">chest open window notification");
		}

		public void setData(Chest chest) {
			_chest = chest;
			rewards = _chest.modelChest.rewards;
		}

		public const string field_rewards  = "rewards";
		List<TaskChest.Reward> _rewards;
		/// <summary>
		/// OnChanged fires only when a different list reference is assigned, and it passes both the
		/// old and the new list.
		/// </summary>
		public List<TaskChest.Reward> rewards {
			get { return _rewards; }
			set {
				if(_rewards != value) {
					var old = _rewards;
					_rewards = value;
					this.safeCall(OnChanged, field_rewards, old, _rewards);
				}
			}
		}

		/// <summary>
		/// "energy" adds to unlimited energy time, not to energy. The ids listed in the switch are
		/// handled before the numeric parse, so they never reach the item lookup. Any other numeric
		/// id adds to that item's count: id "1234" with count 2 adds 2. A non-numeric id is only
		/// logged.
		/// </summary>
		void addReward() {
			var tC = _chest.modelChest;
			for(int i = 0; i < tC.rewards.Count; i++) {
				var r = tC.rewards[i];
				switch(r.id) {
					case "energy":
						_user.unlimitedEnergyTime += r.count;
						break;
					case "999":
						_user.energy += r.count;
						break;
					case "900":
						_user.starKeys += r.count;
						break;
					case "gold":
						_user.gold += r.count;
						break;
					case "money":
						_user.money += r.count;
						break;
					default:
						int itemId;
						if(int.TryParse(r.id, out itemId)) {
							_user.items.find(itemId).count += r.count;
						} else {
							_log.logErrorFormat("cant to parse chet reward id: {0}", r.id);
						}
						break;
				}
			}
		}

		public void destroy() {
		}
	}
}
