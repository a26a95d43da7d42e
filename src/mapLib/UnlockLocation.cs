/*
 * Models one location unlock built from an XML node whose level attribute ties it to user levels.
 * update asks the shared unlock service to check the active unlock against the user's highest open
 * level. It then tells listeners whether the arrow should show and which XML level the unlock
 * refers to. refreshAvatar only forwards an id to listeners.
 */
using app;
using Engine;
using kitchenLib;
using System;
using System.Xml;
using utils;
using Zenject;

namespace mapLib
{
	public class UnlockLocation
	{
		public const string field_unlockUpdate = "unlockUpdate";
		public const string field_unlockClicked = "unlockClicked";
		public const string field_refreshAvatarOnMap = "refreshAvatarOnMap";
        public const string field_refreshClickable = "refreshClickable";

		[Inject] private readonly ILog _log;
		[Inject] private readonly IUnlocksAll _unlockAll;
		[Inject] private readonly IUIManager _uiManager;

		private XmlNode _xml;
		private int _id;
	
		public XmlNode xml
		{
			get { return _xml; }
		}

		public int id
		{
			get { return _id; }
		}

		public bool isActived
		{
            // True only when the user's level is exactly one above the XML level, so XML level 4
            // is active at user level 5.
            get { return XmlDataAdapter.attrAsInt(_xml, "level") + 1 == Game.instance.user.level; }
		}


		public Action<string, object, object> OnChanged
        {
            get; set;
        }

		public UnlockLocation(int id, XmlNode xml, IUnlocksAll unlockAll, IUIManager uiManager)
		{
            // Dependencies are assigned here as well as marked for injection, so instances built
            // with this constructor have them.
            _id = id;
			_xml = xml;
			_unlockAll = unlockAll;
			_uiManager = uiManager;
		}

		public void update(int postCount, int userLevel)
		{
			if(_unlockAll.activedUnlock != null)
			{
				_unlockAll.checkDataOpensUnlock(Game.instance.user.maxOpenLevelId, _unlockAll.activedUnlock.id);
			}

            WindowModelHelper.safeCall(OnChanged, field_unlockUpdate, null, checkArrowVisible(userLevel));
			int _idActived = XmlDataAdapter.attrAsInt(_xml, "level");
			WindowModelHelper.safeCall(OnChanged, field_refreshClickable, null, _idActived);
		}

		public void refreshAvatar(int id)
		{
			WindowModelHelper.safeCall(OnChanged, field_refreshAvatarOnMap, null, id);
		}

		private Boolean checkArrowVisible(int userLevel)
		{
			// User unlocks are indexed by this unlock's id, and an id past the end means no arrow.
			if (Game.instance.user.unlocks.Length - 1 < id)
			{
				return false;
			}
			// Only entry id is examined. The arrow shows when any friend there has a prize whose
			// string is "0" and the user's level is at least the XML level plus one; XML level 4
			// needs user level 5 or more.
			for (int i = 0; i < Game.instance.user.unlocks.Length; i++)
			{
				if (i == id)
				{
					var _lock = Game.instance.user.unlocks[i];
					var _friends = _lock.Keys;
					foreach (string f in _friends)
					{
						var _avatars = (System.Collections.IList)_lock[f];
						for (int j = 0; j < _avatars.Count; j++)
						{
							var _prize = Game.instance.user.unlocks[i][f][j];
							var _prizeVal = _prize.ToString();
							if (_prizeVal == "0" && (XmlDataAdapter.attrAsInt(_xml, "level") + 1) <= userLevel)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}
}
