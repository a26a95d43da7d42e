/*
 * Nested-prefab wrapper for a building avatar: when the prefab instance is set it finds the avatar
 * data component and the click receiver, and on release it reports the click through OnChanged
 * with the floor and whether the user is an MUser. setData hands the user to the data component.
 */
using UnityEngine;
using utils;
using System;
using UnityEngine.UI;
using Models;
using UnityEngine.EventSystems;
using Zenject;
using Engine;

namespace mapLib
{
	public class TBuildingAvatarView : NestedPrefab, IObservable
	{
		private ClickReciever touchFloorListener;

        private TBuildingAvatarData _avatarImp;

        private bool _isMe;

		public const string field_OnAvatarClick = "OnAvatarClick";

		private int _floor = -1;
		public Action<string, object, object> OnChanged { get; set;}

		public int floor
		{
			get {
				return _floor;
			}
			set {
				_floor = value;
			}
		}


		override protected void instanceUpdated()
		{
			_avatarImp = instance.GetComponent<TBuildingAvatarData>();
			touchFloorListener = instance.transform.GetComponentInChildren<ClickReciever> ();
			touchFloorListener.onClick.AddListener (OnAratarClicked);
		}

		void OnAratarClicked(bool isDown, PointerEventData eventData, System.Object passedObject)
		{
			if (!isDown)
				WindowModelHelper.safeCall(OnChanged,field_OnAvatarClick,floor,_isMe);
		}

		public void setData(BaseUser user)
        {
            // Cached so the click report can tell whether this avatar belongs to an MUser.
            _isMe = user is MUser;
            _avatarImp.update(user);
        }

		void OnDestroy()
		{
			touchFloorListener.onClick.RemoveAllListeners();
		}
	}
}
