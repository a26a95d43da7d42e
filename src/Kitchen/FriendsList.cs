/*
 * Builds and manages a checkable list of friend rows for one request type. init stores the type
 * and candidate users, then design instantiates a SingleFriend row under this object for each user
 * that type's rules allow, wiring each created row's click to onSelectOne. The view reads checked
 * rows through getSelectedFriends or invite, filters visible rows with searchForNames and
 * refillScrollList, and can check, uncheck or lock every row. When maxCheckCount is not -1,
 * onSelectOne caps how many rows stay checked using _checkedCount and _lastElement.
 */
using System.Collections;
using System.Collections.Generic;
using app;
using LitJson;
using Models;
using UnityEngine;
using utils;

namespace Kitchen {
	
	public class FriendsList: MonoBehaviour {

		[SerializeField]
		private SingleFriend _itemPrefab;
		/// <summary>
		/// -1 means no limit; any other value is the most rows onSelectOne keeps checked.
		/// </summary>
		public int maxCheckCount = -1;

		private List<SingleFriend> _friendsItems;
		private List<BaseUser> _friendsList;
		
		private string _requestType;

		private int _checkedCount;
		/// <summary>
		/// Most recently counted checked row; it is the one unchecked when a new pick goes past the
		/// limit.
		/// </summary>
		private SingleFriend _lastElement;
		

		public void init(string requestType, List<BaseUser> friendsList) {
			_requestType = requestType;
			_friendsList = friendsList;
			design();
		}

		/// <summary>
		/// Collects the users of checked rows in creation order; rows hidden by a search still
		/// count if checked.
		/// </summary>
		public List<BaseUser> getSelectedFriends() {
			List<BaseUser> list = new List<BaseUser>();
			SingleFriend addFriendItem;
			for (int i = 0; i < _friendsItems.Count; i++) {
				addFriendItem = _friendsItems[i];
				if (addFriendItem.selectToggle.isOn) {
					list.Add(addFriendItem.friendData);
				}
			}
			return list;
		}

		public bool isCheckAll() {
			foreach (SingleFriend item in _friendsItems) {
				if (!item.selectToggle.isOn) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Expects text already lowercased, as the view does; a row stays visible when its
		/// lowercased name contains text, so "an" keeps "Dan".
		/// </summary>
		public void searchForNames(string text) {
			SingleFriend addItemFriend;
			int l = _friendsItems.Count;
			for (int i = 0; i < l; i++) {
				addItemFriend = _friendsItems[i];
				if (addItemFriend.nameText.text.ToLower().IndexOf(text) == -1) {
					addItemFriend.gameObject.SetActive(false);
				}
				else {
					addItemFriend.gameObject.SetActive(true);
				}
			}
		}

		public List<string> invite() {
			List<string> list = new List<string>();
			SingleFriend item;
			int l = _friendsItems.Count;
			for (int i = 0; i < l; i++) {
				item = _friendsItems[i];
				if (item.selectToggle.isOn) {
					list.Add(item.friendData.uid);
				}
			}
			return list;
		}

		/// <summary>
		/// With maxCheckCount 2, checking A then B counts 1 and 2; checking C then unchecks B, the
		/// latest counted pick, and makes C the last element. Unchecking lowers the count only once
		/// some row has been counted, and the count is clamped at zero.
		/// </summary>
		private void onSelectOne(SingleFriend friend) {
			if (maxCheckCount == -1) return;

			if (friend.selectToggle.isOn) {
				if (_checkedCount < maxCheckCount) {
					_checkedCount++;
					_lastElement = friend;
				}
				else if (_checkedCount >= maxCheckCount && _lastElement != null) {
					_lastElement.selectToggle.isOn = false;
					_lastElement = friend;
					_checkedCount++;
				}
			}
			else {
				if (_lastElement != null) {
					_checkedCount--;
				}
			}

			if (_checkedCount < 0) _checkedCount = 0;
		}

		public void lockAll() {
			for (int i = 0, count = _friendsItems.Count; i < count; i++) {
				_friendsItems[i].lockItem();
			}
		}

		public void refillScrollList() {
			SingleFriend item;
			int l = _friendsItems.Count;
			for (int i = 0; i < l; i++) {
				item = _friendsItems[i];
				item.gameObject.SetActive(true);
			}
		}


		public void checkAll(bool checkedValue) {
			for (int i = 0; i < _friendsItems.Count; i++) {
				_friendsItems[i].selectToggle.isOn = checkedValue;
			}
		}

		/// <summary>
		/// b is only assigned in a matching case, so for a type with no case here, such as
		/// SELECT_ONE, no rows are created.
		/// </summary>
		private void design() {
			_friendsItems = new List<SingleFriend>();
			bool b = false;
			BaseUser addItemFriend;
			MUser user = (MUser) Game.instance.user;
			int l = _friendsList.Count;
			for (int i = 0; i < l; i++) {
				addItemFriend = _friendsList[i];
				switch (_requestType) {
					case TAllFriendsListModel.SELECT_FRIENDS:
						List<BaseUser> friendsWhomAppCouldBeInvited = Game.instance.user.appFriends;
						if (Game.instance.user.appFriends != null)
						{
							// Only users that Contains does not find in appFriends get a row.
							b = !friendsWhomAppCouldBeInvited.Contains(addItemFriend);
						}
						break;

					case TAllFriendsListModel.UNLOCK_TYPE:
						// Starts allowed only if the user is not in unlocksHelpers, then reads the
						// last element of user.unlocks, which must not be empty; if the uid
						// appears in any key's id list there, the row is excluded.
						b = isEnabledFriend(addItemFriend.uid, user.unlocksHelpers);
						
						IDictionary dictionary = user.unlocks[user.unlocks.Length - 1];
						ICollection set = dictionary.Keys;
						foreach (string key in set)
						{
							IList friendsId = (IList) dictionary[key];
							bool enabled = true;
							for (int j = 0; j < friendsId.Count; j++) {
								JsonData jFriend = user.unlocks[user.unlocks.Length - 1][key][j];
								string friendId = jFriend.ToString();
								if (friendId == addItemFriend.uid) {
									enabled = false;
									break;
								}
							}
							b = b && enabled;
						}

						break;
					
					case TAllFriendsListModel.ENERGY_TYPE:
						b = isEnabledFriend(addItemFriend.uid, user.friendsWhomISentEnergyRequest) &&
						    isEnabledFriend(addItemFriend.uid, user.friendsWhoHaveHelpedMe);
						break;
					
					case TAllFriendsListModel.PREMIUM_TYPE:
						b = isEnabledFriend(addItemFriend.uid, user.friendsWhomISentPremiumRequest) &&
						    isEnabledFriend(addItemFriend.uid, user.friendsWhoHaveHelpedMePremium);
						break;
				}
				if (b) {
					GameObject itemElement = Instantiate(_itemPrefab.gameObject);
					itemElement.transform.SetParent(gameObject.transform);
					itemElement.transform.localScale = Vector3.one;
					SingleFriend item = itemElement.GetComponent<SingleFriend>();
					item.setData(addItemFriend, onSelectOne);
					_friendsItems.Add(item);
				}
			}
		}

		/// <summary>
		/// Returns false when an entry is the id itself or an object whose "u" string equals it,
		/// e.g. "42" or {"u":"42"} for id 42; an empty list gives true.
		/// </summary>
		private bool isEnabledFriend(string friendID, List<JsonData> array) {
			foreach (JsonData jFriend in array) {
				if (jFriend.IsString && (string) jFriend == friendID) {
					return false;
				}
				else if (jFriend.IsObject && jFriend.hasOwnProperty("u") && jFriend["u"].IsString &&
				         (string ) jFriend["u"] == friendID) {
					return false;
				}
			}
			return true;
		}
	}
}
