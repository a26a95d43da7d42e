/*
 * Loads the player's social friends, asks the game server which of them play, fetches their
 * profiles and splits them into Game.instance.user.appFriends and noAppFriendsOnline, then raises
 * OnChanged with "friendsUpdated". The chain starts from the static SocialManager.OnFriendsLoaded
 * event, or at once in the constructor when already logged in. It runs OnFriendsLoaded,
 * allIdsFriends, shuffleNotAppIdsFriends and appFriendsIdLoadHandler, then the server reply in
 * appFriendsServerResponceHandler and the profile reply in appFriendsProfilesRecponceHandler.
 * _app_ids_friends accumulates ids across loads, while _dataTemp and _serverData carry one
 * request's ids and reply between the two callbacks.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using LitJson;
using Social;
using Engine.Time;
using Engine;
using System.Linq;
using app;
using Models;

namespace ui{
	public class TFriends : ITFriends, IObservable
	{
		/// <summary>
		/// Caps how many ids go into one server query; it is public and static, so changing it
		/// affects every instance.
		/// </summary>
		public static int MAX_FRIEND_COUNT = 98;
		public Action<string,object,object> OnChanged {get;set;}
		
		private readonly ISocialManager _socManager;
		private readonly ILog _log;
		private readonly Net.IServerFacade _serverFacade;
		private readonly ITimersManager _timersManager;
		private JsonData _friends;

		private List<string> _app_ids_friends = new List<string>();
		private List<string> _all_ids_friends = new List<string>();
		private List<string> _dataTemp;
		private JsonData _serverData;
		private bool _isFriendsAsked;

		#region constructor

		public TFriends (Net.IServerFacade serverFacade, ITimersManager timersManager, ISocialManager socManager, ILog log)
		{
			_serverFacade = serverFacade;
			_timersManager = timersManager;
			_socManager = socManager;
			_log = log;

			SocialManager.OnFriendsLoaded += OnFriendsLoaded;
			// _isFriendsAsked is still false here, so a logged-in player triggers the load from
			// the constructor.
			if (_socManager.isLoggedIn && !_isFriendsAsked) OnFriendsLoaded();
		}

		#endregion

		#region interface ITFriends
		private void OnFriendsLoaded ()
		{
			UnityEngine.Debug.Log("[ TFriends ] OnFriendsLoaded");
            
            _isFriendsAsked = true;
            allIdsFriends(ProfileSocial.getIds());
		}
		
		#endregion

		private void appFriendsIdLoadHandler(List<string> uids, bool needLimit = true){
			_dataTemp = new List<string>();

			_serverData = null;
			// uids is the same list object as _app_ids_friends, so the cap and the own id appended
			// below change that list too.
			if (uids.Count > MAX_FRIEND_COUNT && needLimit)
				ListUtils.Resize(uids, MAX_FRIEND_COUNT);

			var nUIds = cleanUpUIds(uids);
			// The query string is built before the player's own id is added, so the server is
			// asked only about friends while the later profile request also covers the player.
			var validIds = string.Join(",", nUIds.ToArray());
			OnlineChecker.checkOnline(()=>{
				_serverFacade.friendsGet(appFriendsServerResponceHandler,appFriendsLoadHandler,validIds);
			}, false);

			if (!uids.Contains(_socManager.socialNetwork.getUserId()))
				uids.Add(_socManager.socialNetwork.getUserId()); 
			_dataTemp.AddRange(uids);
		}

		private List<string> cleanUpUIds(List<string> uids){
			var cleaned = new List<string>();
			for(int i=0;i<uids.Count;i++){
				var id = uids[i];
				if(digitsOnly(id)) cleaned.Add(id);
			}
			return cleaned;
		}

		/// <summary>
		/// An empty string passes, since All is true on an empty sequence.
		/// </summary>
		private static bool digitsOnly(string s){
			return s.All(c => c >= '0' && c <= '9');
		}

		private void appFriendsServerResponceHandler(object data){
			JsonData obj = (JsonData)data;
			_serverData = obj;
			// A failed profile request still raises friendsUpdated, with the friend lists not
			// rebuilt.
			_socManager.socialNetwork.getProfiles(_dataTemp, appFriendsProfilesRecponceHandler, ()=>{
				WindowModelHelper.safeCall(OnChanged, "friendsUpdated", true);
			});
		}

		private void appFriendsProfilesRecponceHandler(object data){
			JsonData obj = (JsonData)data;
			Game.instance.user.appFriends = new List<BaseUser>();
			Game.instance.user.noAppFriendsOnline = new List<BaseUser>();
			foreach(JsonData jd in obj)
			{
				if (utils.JsonDataAdapter.hasOwnProperty(jd, "id") && (string)jd["id"] == this._socManager.socialNetwork.getUserId()) 
				{
					Game.instance.user.initialization(jd, null);
					if (Game.instance.user.needSendName)
					{
						_serverFacade.sendUserNameAndAvatar(null, null, Game.instance.user.firstname, Game.instance.user.bigImageUrl);
					}
					continue;
				}
				
				BaseUser user = new BaseUser (_log);
				// A friend counts as an app friend only when the server's "f" field is an object
				// keyed by that friend's id; when "f" is an array, everyone goes to
				// noAppFriendsOnline.
				if (!this._serverData["f"].IsArray && utils.JsonDataAdapter.hasOwnProperty(this._serverData["f"], (string)jd["id"]))
				{
					user.initialization(jd, this._serverData["f"][(string)jd["id"]]);
					Game.instance.user.appFriends.Add(user);
				}
				else
				{
					user.initialization(jd);
					Game.instance.user.noAppFriendsOnline.Add(user);
				}
				
				// Levels are capped below maxLevelCount; with a maximum of 50, a level of 57
				// becomes 49.
				if ((int)user.level >= Game.instance.user.maxLevelCount)
				{
					user.level = Game.instance.user.maxLevelCount - 1;
				}
			}
			appFriendsLoadHandler();
		}
		private void allIdsFriends(List<string> data, bool needLimit = true)
		{
			List<string> tempIds = new List<string>();
			this._all_ids_friends.Clear();
			this._all_ids_friends = data;
			
			// Only ids not yet in _app_ids_friends are kept, so repeated loads don't add them
			// twice.
			for (int i = 0; i < this._all_ids_friends.Count; i++) 
			{
				int ind = this._app_ids_friends.IndexOf(this._all_ids_friends[i]);
				if (ind == -1) 
				{
					tempIds.Add(this._all_ids_friends[i]);
				}
			}
			shuffleNotAppIdsFriends(tempIds, needLimit);
		}
		
		private void shuffleNotAppIdsFriends(List<string> data, bool needLimit = true)
		{
			List<string> temp = data;
			List<string> query = new List<string> (MAX_FRIEND_COUNT);
			query = temp;
			// The new ids are trimmed to the room left under the cap: with 10 known ids and 150
			// new ones, 88 is passed to ListUtils.Resize, so that 10 + 88 reach the cap of 98.
			if (query.Count > MAX_FRIEND_COUNT && needLimit)
				ListUtils.Resize(query, Math.Abs (this._app_ids_friends.Count - MAX_FRIEND_COUNT));
			
			this._app_ids_friends.AddRange(query);
			List<string> fullData = this._app_ids_friends;
			appFriendsIdLoadHandler(fullData, needLimit);
		}
		
		/// <summary>
		/// Serves both as the server error callback and as the end of a successful profile load.
		/// </summary>
		private void appFriendsLoadHandler(object data=null){
			WindowModelHelper.safeCall(OnChanged, "friendsUpdated", true);
		}

		/// <summary>
		/// Builds the friend lists from a server object and an embedded JSON profile list. If the
		/// server object has "f", it supplies the app data and the literal supplies the profiles;
		/// otherwise the two swap roles. The entry whose id equals the fixed literal initializes
		/// the player instead of joining a list.
		/// </summary>
		private void createLocalUsers(object serverObj){
			_friends = (JsonData)serverObj;
			Game.instance.user.appFriends = new List<BaseUser>();
			Game.instance.user.noAppFriendsOnline = new List<BaseUser>();

			string friendsTestData = "[{ \"id\":\"5873\", \r\n" +
				" \"firstname\"   : \"Иван\",\r\n" +
				" \"lastname\"   : \"Петров\",\r\n" +
				" \"imageUrl\"   : \"https://avatars.example/normal/user1.jpg\",\r\n" +
				" \"bigImageUrl\"   : \"https://avatars.example/normal/user1.jpg\",\r\n" +
				" \"gender\"   : \"1\",\r\n" +
				" \"birthday\"   : \"1.4.1986\"}, \r\n" +
				" { \"id\":\"1488\", \r\n" +
				" \"firstname\"   : \"Сергей\",\r\n" +
				" \"lastname\"   : \"Смирнов\",\r\n" +
				" \"imageUrl\"   : \"https://avatars.example/big/user2.jpg\",\r\n" +
				" \"bigImageUrl\"   : \"https://avatars.example/big/user2.jpg\",\r\n" +
				" \"gender\"   : \"1\",\r\n" +
				" \"birthday\"   : \"1.4.1986\"},\r\n" +
				" { \"id\":\"6666\", \r\n" +
				" \"firstname\"   : \"Oleg\",\r\n" +
				" \"lastname\"   : \"Ivanenko\",\r\n" +
				" \"imageUrl\"   : \"https://avatars.example/big/user3.jpg\",\r\n" +
				" \"bigImageUrl\"   : \"https://avatars.example/big/user3.jpg\",\r\n" +
				" \"gender\"   : \"1\",\r\n" +
				" \"birthday\"   : \"1.4.1986\"},\r\n" +
				" { \"id\":\"4222\", \r\n" +
				" \"firstname\"   : \"Pavel\",\r\n" +
				" \"lastname\"   : \"Kovalenko\",\r\n" +
				" \"imageUrl\"   : \"https://avatars.example/big/user4.jpg\",\r\n" +
				" \"bigImageUrl\"   : \"https://avatars.example/big/user4.jpg\",\r\n" +
				" \"gender\"   : \"1\",\r\n" +
				" \"birthday\"   : \"1.4.1986\"}]";
				
			JsonData list = JsonMapper.ToObject(friendsTestData);
			
			JsonData remoteFriendsList;
			if(utils.JsonDataAdapter.hasOwnProperty(_friends, "f")) {
				remoteFriendsList = _friends;
			}
			else {
				remoteFriendsList = list;
				list = _friends;
			}

			foreach(JsonData jd in list)
			{
				if(utils.JsonDataAdapter.hasOwnProperty(jd, "id") && (string) jd["id"] == "4222") 
				{
					Game.instance.user.initialization(jd);
					if (Game.instance.user.needSendName)
					{
						_serverFacade.sendUserNameAndAvatar(null, null, Game.instance.user.firstname, Game.instance.user.bigImageUrl);
					}
					continue;
				}

				BaseUser user = new BaseUser(_log);
				if(utils.JsonDataAdapter.hasOwnProperty(remoteFriendsList["f"], (string)jd["id"])) 
				{
					user.initialization(jd, remoteFriendsList["f"][(string)jd["id"]]);
					Game.instance.user.appFriends.Add(user);
				} 
				else 
				{
					user.initialization(jd);
					Game.instance.user.noAppFriendsOnline.Add(user);
				}
				
				if ((int)user.level >= Game.instance.user.maxLevelCount)
				{
					user.level = Game.instance.user.maxLevelCount - 1;
				}
			}

			// _friends is cleared once the lists are built, and listeners are then told
			// friendsUpdated.
			_friends = null;
			appFriendsLoadHandler();
		}
	}
}
