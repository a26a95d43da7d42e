/*
 * Central service for map unlock points. It keeps the unlocks XML and its child count, creates at
 * most one UnlockLocation per id, and pushes level updates and avatar refreshes to those
 * locations. The other methods work on the current user's unlocks array, where each entry maps a
 * key to a list of slot strings and "0" marks an empty slot. One appends a fresh all-empty entry,
 * one tests an entry for empty slots, and giveAvatarLink maps a friend id to that friend's large
 * image.
 */
using System.Collections.Generic;
using System.Linq;
using utils;
using System.Xml;
using Engine;
using LitJson;
using System;
using app;
using System.Collections;
using Kitchen;

namespace mapLib 
{
    public class UnlocksAll : IUnlocksAll
    {
        private readonly ILog _log;
        private readonly ICoroutineHost _corutneHost;
        private readonly IUIManager _uiManager;

        public UnlocksAll (ILog log, ICoroutineHost corutneHost, IUIManager uiManager)
        {
            _log = log;
            _corutneHost = corutneHost;
            _uiManager = uiManager;
        }

	    private XmlNode _xml;
        public XmlNode xml
        {
        	get
            {
            	return _xml;
            }
            set
            {
            	_xml = value;
                // Caches the child count, which getUnlockXml and updateUnlocks rely on, so xml
                // must be set before they are used.
                _xmlUnlocksCount = xml.ChildNodes.Count;
            }
        }

	    private int _xmlUnlocksCount;
        public int xmlUnlocksCount
        {
        	get
            {
            	return _xmlUnlocksCount;
            }
        }

	    public XmlNode getUnlockXml(int unlock)
	    {
            // Ids from the cached count upward return null: with five children, ids 0 to 4 are
            // looked up and 5 gives null. The match is by the "id" attribute, and a clone is
            // returned so that changes made by the caller do not touch the shared tree.
            if (unlock >= xmlUnlocksCount)
                return null;

            return xml.findChild(x => x.attrAsInt("id") == unlock).Clone();
	    }

	    public UnlockLocation activedUnlock
	    {
            get
            {
                // Returns the first created location that reports itself active, or null before
                // any addUnlock call.
                if (_unlockLocation == null)
                    return null;

                foreach (UnlockLocation unlock in _unlockLocation)
                {
                    if (unlock != null && unlock.isActived)
                    {
                        return unlock;
                    }
                        
                }
                return null;
            }
	    }

        public void updateAvatar(int idUnlock)
        {
            foreach (UnlockLocation unlock in _unlockLocation)
            {
                if (unlock != null && unlock.id == idUnlock)
                {
                    unlock.refreshAvatar(idUnlock);
                }
            }
        }

        public void updateUnlocks(int userLevel)
        {
            int count = _unlockLocation != null ? _unlockLocation.Count : 0;
            for (int i = 0; i < count; i++)
            {
                UnlockLocation unlock = _unlockLocation[i];
                if (unlock != null)
                {
                    unlock.update(xmlUnlocksCount, userLevel);
                }
            }
        }

        List<UnlockLocation> _unlockLocation;
        public UnlockLocation addUnlock(int value)
        {
            if (_unlockLocation == null){
                _unlockLocation = new List<UnlockLocation>();
            }

            // Repeated calls with the same id return the location created first, so one id never
            // gets two models.
            UnlockLocation item = _unlockLocation.FirstOrDefault(i => i.id == value);

            if(item == null)
            {
                UnlockLocation unlock = new UnlockLocation(value, getUnlockXml(value), this, _uiManager);
                _unlockLocation.Add(unlock);
                item = unlock;
            }

            return item;
        }

        public void checkDataOpensUnlock(int idLevel, int value)
        {
            // The placeholder key is replaced by the level number, so idLevel 7 builds
            // {"7":["0","0","0"]}: three empty slots under that level.
            string astr = "{ \"idLevel\":[\"0\",\"0\",\"0\"]}";   
            string preparedStr = astr.Replace("idLevel",idLevel.ToString());
            JsonData updatedData = JsonMapper.ToObject(preparedStr);
            // An entry is appended only when value equals the array length or the entry at value
            // is null; an existing entry is left alone. The new entry's slots are all "0", so
            // checkBtnBlocked reports it as blocked.
            JsonData local = Game.instance.user.unlocks != null && value == Game.instance.user.unlocks.Length ? null : Game.instance.user.unlocks[value];
            if(local == null)
            {
                List<JsonData> newUnlocsk = Game.instance.user.unlocks.ToList();
                newUnlocsk.Add(updatedData);
                Game.instance.user.unlocks = newUnlocsk.ToArray();
            }
        }

        public string giveAvatarLink(string value)
        {
            List<Models.BaseUser> userFriends = new List<Models.BaseUser>();
            if (Game.instance.user.appFriends != null && Game.instance.user.appFriends.Count > 0)
            {
                // App friends are searched before online non-app friends, and the first uid match
                // wins; no match gives an empty string.
                userFriends.AddRange(Game.instance.user.appFriends);
            }
            if (Game.instance.user.noAppFriendsOnline != null && Game.instance.user.noAppFriendsOnline.Count > 0)
            {
                userFriends.AddRange(Game.instance.user.noAppFriendsOnline);
            }

            for (int i = 0; i < userFriends.Count; i++)
            {
                if (userFriends[i].uid == value)
                    return userFriends[i].bigImageUrl;
            }
            return string.Empty;
        }

        public bool checkBtnBlocked(JsonData value)
        {
            System.Collections.IDictionary dictionary = (System.Collections.IDictionary)value;
            System.Collections.ICollection keys = dictionary.Keys;

            foreach (string k in keys)
            {
                System.Collections.IList list = (System.Collections.IList)dictionary[k];
                for (int i = 0; i < list.Count; i++)
                {
                    JsonData idFriend = value[k][i];
                    string s = idFriend.ToString();
                    // One empty slot in any list is enough to report the button as blocked.
                    if (s == "0") return true;
                }
            }
            return false;
        }
	}
}
