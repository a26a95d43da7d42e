/*
 * Collects which avatars to show on each building floor. When the game reports
 * friendsProgressUpdate, searchFriendsProgress walks each floor's level range from the floors XML,
 * takes the first friend recorded at each level and the player at their own level, and tags each
 * with the floor index. setAvatarsInfo then trims the list to ten and sends it through OnChanged.
 * init must set the floor count first.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Xmls;
using utils;
using app;
using Models;
using Engine;
using Zenject;

namespace mapLib
{
	public class TBuildingNavigation : IObservable
	{
		[Inject]
		private GameXmlWrapper _gameXml;
		[Inject]
		private Engine.ILog _log;
        private readonly BaseUser _user;

		public int id;
		public int minLevel;
		public int maxLevel;
		public int bonusLevel;
		public const string field_setAvatarsInfo = "setAvatarsInfo";
		private int _currentFloorNum;
		private int _floorsCount;
		private List<BaseUser> _friendsInfo;
		private int _avatarsQty = 10;

		public TBuildingNavigation(IMUser user)
		{
            _user = (BaseUser)user;
			app.Game.instance.OnChanged += onFriendsProgressUpdate;
		}

		public Action<string, object, object> OnChanged { get; set;}

		public int currentFloorNumber
		{
			get {return _currentFloorNum;}
		}

		public int floorsCount
		{
			get {return _floorsCount;}
		}

		void onFriendsProgressUpdate (string type, object arg2, object arg3)
		{
			switch (type) {
			case "friendsProgressUpdate":
				searchFriendsProgress ();
				break;
			}
		}

		virtual public void init(int floorsCount)
		{
			_floorsCount = floorsCount;
			_currentFloorNum = _floorsCount;
		}

		public void searchFriendsProgress()
		{
			_friendsInfo = new List<BaseUser>();
			BaseUser user;

			for(int i = 0; i < _floorsCount; i++)
			{
				var floorsData = _gameXml["floors"];

				var node = XmlDataAdapter.findChild (floorsData, x => {
					return x.attrAsInt("id") == i;
				});

				// These public fields end up holding the last floor's range once the loop
				// finishes.
				minLevel = XmlDataAdapter.attrAsInt(node, "minLevel");
				maxLevel = XmlDataAdapter.attrAsInt(node, "maxLevel");

				for(int level = minLevel; level <= maxLevel; level++)
				{
					List<BaseUser> data;
					if(Game.instance.friendsMapProgress.TryGetValue(level.ToString(), out data))
					{
						// Only the first friend recorded at a level gets an avatar.
						user = data[0];
						user.currentFloor = i;
						_friendsInfo.Add(user);
					}

					if (Game.instance.user.level == level)
					{
						Game.instance.user.currentFloor = i;
                        _friendsInfo.Add(_user);
					}
				}
			}
			setAvatarsInfo();
		}

		private void setAvatarsInfo()
		{
			List<BaseUser> avatarInfo = _friendsInfo;

			if(_friendsInfo.Count > _avatarsQty)
			{
				avatarInfo = new List<BaseUser>();
				// Trimming drops the earliest non-MUser entries: with 13 users and a limit of 10,
				// the first three friends are skipped and every MUser is kept.
				int mapRemoveFriends = _friendsInfo.Count - _avatarsQty;

				for(int i = 0, count = _friendsInfo.Count; i < count; i++)
				{
					if((_friendsInfo[i] is MUser) || mapRemoveFriends == 0)
						avatarInfo.Add(_friendsInfo[i]);
					else 
						mapRemoveFriends--;
				}
			}

			WindowModelHelper.safeCall(OnChanged, field_setAvatarsInfo, avatarInfo, null);
		}

		public void changePlayerInfo()
		{
			
		}
	}
}
