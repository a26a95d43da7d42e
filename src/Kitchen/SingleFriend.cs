/*
 * One friend row: setData binds a user, shows its first name and stores the callback that
 * onFriendItemClick invokes with this row.
 */
using System;
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace Kitchen {
	public class SingleFriend: MonoBehaviour {
		public Toggle selectToggle;
		public Text nameText;
		
		private BaseUser _friendData;
		private Action<SingleFriend> itemClickAction;

		public BaseUser friendData
		{
			get {
				return _friendData;
			}
		}

		public void setData(BaseUser friendData, Action<SingleFriend> itemClickCallback) {
			itemClickAction = itemClickCallback;
			_friendData = friendData;
			nameText.text = _friendData.firstname;
		}

		public void onFriendItemClick() {
			if (itemClickAction != null) {
				itemClickAction(this);
			}
		}

		/// <summary>
		/// Called without an argument it makes the toggle non-interactable.
		/// </summary>
		public void lockItem(bool value = false) {
			selectToggle.interactable = value;
		}
	}
}
