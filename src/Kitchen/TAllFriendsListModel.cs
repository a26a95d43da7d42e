/*
 * Model of the friend picker window: setData records the request type, item id and the user's
 * friend lists, and the window is closed with a Result, ASK carrying the chosen friends or CANCEL
 * carrying none.
 */
using System;
using System.Collections.Generic;
using app;
using Engine;
using Models;

namespace Kitchen {
	public class TAllFriendsListModel: ITAllFriendsListModel {
		#region REQUEST TYPE

		/// <summary>
		/// Request types compared by FriendsList and the view to decide which rows and texts to
		/// show.
		/// </summary>
		public const string SELECT_ONE = "select_one";
		public const string UNLOCK_TYPE = "unlock";
		public const string ENERGY_TYPE = "energy";
		public const string PREMIUM_TYPE = "premium";
		public const string SELECT_FRIENDS = "select_friends";

		#endregion

		private readonly IUIManager _uiManager;
		private List<BaseUser> _friends;
		private List<BaseUser> _friendsOnApp;
		
		public string requestType;
		public string itemID;

		public TAllFriendsListModel(IUIManager uiManager) {
			_uiManager = uiManager;
		}

		public Action<string, object, object> OnChanged { get; set; }

		public List<BaseUser> friends {
			get { return _friends; }
		}

		public List<BaseUser> friendsOnApp {
			get { return _friendsOnApp; }
		}
		
		public void init() {
			
		}

		public void ask(List<BaseUser> friends) {
			// The chosen list becomes the window's close result.
			_uiManager.closeWindow(this, new Result("RESULT_ASK", friends));
		}

		public void close() {
			_uiManager.closeWindow(this, new Result("RESULT_CANCEL"));
		}

		public void setData(string requestType, string itemID) {
			// Takes the user's current lists at call time. It must run before the view's Start,
			// which reads friendsOnApp and requestType; with no friends loaded (not logged in) the
			// list is empty.
			_friendsOnApp = Game.instance.user.appFriends ?? new List<BaseUser>();
			// Unlike friendsOnApp, this is not replaced with an empty list when null.
			_friends = Game.instance.user.noAppFriendsOnline;
			this.requestType = requestType;
			this.itemID = itemID;
		}

		/// <summary>
		/// type is CANCEL or ASK; friends is null unless passed, as for a cancel.
		/// </summary>
		public class Result {
			public const string CANCEL = "RESULT_CANCEL";
			public const string ASK = "RESULT_ASK";
			public readonly List<BaseUser> friends;
			public readonly string type;

			public Result(string type, List<BaseUser> friends = null) {
				this.type = type;
				this.friends = friends;
			}
		}

		public void destroy() {
			
		}
	}
}
