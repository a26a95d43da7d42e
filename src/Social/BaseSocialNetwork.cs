/*
 * Provides a default social-network implementation where most members are no-ops or return false,
 * 0 or null, so each platform can override only what it supports. The session key, auth key and
 * user id are the exceptions. They read from the FlashVars passed to the constructor and fall back
 * to fixed static values when a variable is missing.
 */
using System;
using System.Collections.Generic;
using Zenject;
using Engine;
using Engine.Net;

namespace Social {
	public class BaseSocialNetwork : IBaseSocialNetwork, ISocialNetwork {
		/// <summary>
		/// Default user id that getUserId returns when FlashVars exists but has no USER_ID entry.
		/// </summary>
		static string FB_UID = "100000000000000";
		static string SESSION_KEY = "SESSION_KEY_PLACEHOLDER";

		[Inject]
		readonly ILog _log;

		[Inject]
		protected ICoroutineHost ud;

		protected FlashVars _flashVars;
		protected Dictionary<string, FBUserData> infoAboutMeAndMyFriends = new Dictionary<string, FBUserData>();
		protected Dictionary<string, FBUserData> infoAboutMyFriendsNotApp = new Dictionary<string, FBUserData>();

		static Action _errorLogFunction;

		public BaseSocialNetwork(ICoroutineHost coroutineHost, FlashVars flashVars) {
			_flashVars = flashVars;
			ud = coroutineHost;
		}

		public static Action ErrorLogFunction {
			set {
				_errorLogFunction = value;
			}
		}

		public virtual bool callFriendActive {
			get { return false; }
		}

		public virtual void activateApp() {
		}

		public virtual FBFriendList getAppFriends() {
			return null;
		}

		/// <summary>
		/// With FlashVars present, its SESSION variable is preferred and SESSION_KEY is the
		/// fallback; with FlashVars null, SESSION_KEY is returned directly.
		/// </summary>
		public string getSessionKey() {
			return _flashVars != null ? _flashVars.getVar(FlashVars.SESSION, SESSION_KEY).ToString() : SESSION_KEY;
		}

		/// <summary>
		/// The fallback hashes whatever getUserId returns. When FlashVars is null, that is the
		/// empty result of getUserId, not the FB_UID default.
		/// </summary>
		public string getAuthKey() {
			return _flashVars != null ? _flashVars.getVar(FlashVars.AUTH_KEY, HashUtil.md5HexDigest(getUserId())).ToString() : HashUtil.md5HexDigest(getUserId());
		}

		public virtual FBInvitableFriendList getFriends() {
			return null;
		}

		/// <summary>
		/// Unlike the other two getters, a null FlashVars gives string.Empty here instead of the
		/// static default.
		/// </summary>
		public string getUserId() {
			return _flashVars != null ? _flashVars.getVar(FlashVars.USER_ID, FB_UID).ToString() : string.Empty;
		}

		public virtual void init(Action<bool> callback) {
		}

		public virtual void inviteFriend(Action<bool> callback) {
		}

		public virtual bool isInitialized() {
			return false;
		}

		public virtual bool isLoggedIn() {
			return false;
		}

		public virtual void loadCurrentUser(Action<FBUserData> callback) {
		}

		public virtual void loadFriends(Action<FBFriendList, FBInvitableFriendList> finished) {
		}

		public virtual void loadUser(string userid, Action<FBUserData> callback) {
		}

		public virtual void login(Action<bool> callback) {
		}

		public virtual void logout() {
		}

		public virtual int networkIdPrefix() {
			return 0;
		}

		public virtual void reportGameLaunched() {
		}

		public virtual void sendNotification(string title, string message, IEnumerable<string> toIds, string type,
			Action<string, string[]> callback) {
		}

		public virtual void wallPost(WallPostData data, Action<bool> callback) {
		}

		public virtual void getProfiles(List<string> ids, Action<object> completeHandler, Action errorHandler) {
		}

		/// <summary>
		/// The only base operation that acts: it calls completeHandler at once if one is given, and
		/// never calls errorHandler.
		/// </summary>
		public virtual void getAvailableForCall(Action completeHandler, Action errorHandler) {
			if (completeHandler != null) { completeHandler(); }
		}
	}

	/// <summary>
	/// Holds the parameters passed to wallPost.
	/// </summary>
	public class WallPostData {
		public string toId;
		public string link;
		public string linkName;
		public string linkCaption;
		public string linkDescription;
		public string picture;
		public string mediaSource;
	}
}
