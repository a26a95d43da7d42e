/*
 * Shows the current map's localized name and avatars for its rewarded tasks, and opens the tasks
 * popup when its child click receiver reports a press. Start hooks the click receiver and the
 * language source and fills the panel once, and OnDestroy unhooks both. A press opens the window
 * for the map of the first completed task when the navigator has that map, otherwise for the
 * current map. The window's result callback reopens it for the map id it returns.
 */
using app;
using Engine;
using Engine.Localization;
using kitchenLib;
using Kitchen;
using kitchenLib.uiLib;
using Models;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace mapLib
{
    class TPlaceInfo : MonoBehaviour, IObservable
    {
        [Inject] private ILog _log;
        [Inject] private ILibrary _library;
        [Inject] private IUIManager _uiManager;
		[Inject] TMapNavigator _mapNavigator;
        [Inject] private Engine.Localization.ILocalization _localization;
		[Inject] ILanguageSource _languageSource;
        

        /// <summary>
		/// TEXT
		/// </summary>
		[SerializeField]
		Text _locatonNameText;

		/// <summary>
		/// REF 
		/// reference to the avatars positions
		/// </summary>
		[SerializeField]
		Image[] friendsAvatars;

        public Action<string, object, object> OnChanged { get; set; }
		private ClickReciever clickListener;
		private int _mapId;

		/// <summary>
		/// Requires a ClickReciever on this object or a child, because its onClick is used without
		/// a null check.
		/// </summary>
		void Start()
		{			
			clickListener = gameObject.GetComponentInChildren<ClickReciever>();
			clickListener.onClick.AddListener(onClickHandler);
			initTaskPanel();

			_languageSource.OnChanged += changeLanguage;
		}

		private void OnDestroy()
		{
			// The null check covers destruction before Start has assigned the listener.
			if(clickListener != null)
			{
				clickListener.onClick.RemoveListener(onClickHandler);
			}

			_languageSource.OnChanged -= changeLanguage;
		}

        private void onClickHandler(bool isDown, PointerEventData eventData, object passedObject)
		{
			// Only the press (isDown true) opens the window, and the release is ignored.
			if(isDown){
				tasksButtonPressed();
			}
		}

		private void tasksButtonPressed()
		{
			// Only completeTask[0] is considered, and a null entry for its map in the navigator
			// falls back to the current map.
			if (Game.instance.user.completeTask.Count > 0 && _mapNavigator.maps[Game.instance.user.completeTask[0].mapId] != null)
			{
				showTasksWindow(Game.instance.user.completeTask[0].mapId);
				return;
			}
			showTasksWindow(_mapNavigator.currentMapId);
		}

		private void showTasksWindow(int mapId)
		{
			Window _window = _uiManager.showWindow(typeof(WinTasksPopupWindow), -1, (sender, result) =>
			{
				// A non-null result is cast to int and shows the window again for that map, so the
				// window must report a boxed int.
				if (result != null)
				{
					showTasksWindow((int)result);
				}
			});
			// setTasksData runs after showWindow has created the window, so the map id is set on
			// its existing model.
			var model = (WinTasksModel)_window.model;
			model.setTasksData(mapId);
		}

        public void initTaskPanel()
        {
            // Avatars fill slots in task order. Rewarded tasks on this map beyond the
            // friendsAvatars slots are not shown, and unused slots keep their previous
            // sprites.
            int i = 0;

            foreach (Task t in Game.instance.user.tasks)
            {
                if (i < friendsAvatars.Length && t.mapId == _mapNavigator.currentMapId && t.isReceivedReward)
                {
                    Image avatar = friendsAvatars[i];
                    avatar.rectTransform.SetWidth(30);
                    avatar.preserveAspect = true;
                    avatar.sprite = ItemIcon.getIcon(_library.createObject<Sprite>(t.pic));
                    i++;
                }
            }

            // The key is built from the map id, so map 3 gives MAP_NAME_3. changeLanguage rebuilds
            // it when activeLanguage changes.
            _locatonNameText.text = _localization["MAP_NAME_" + _mapNavigator.currentMapId];
        }

		private void changeLanguage(string fieldName, object firstArg, object secondArg)
		{
			// Other fields raised by the language source are ignored.
			switch (fieldName)
			{
				case "activeLanguage":
					_locatonNameText.text = _localization["MAP_NAME_" + _mapNavigator.currentMapId];
					break;
			}
		}
    }
}
