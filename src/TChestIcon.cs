/*
 * Chest icon for the current span of levels. It loads the chest list from game XML, picks the
 * chest whose level range covers a given level, and shows it as opened, ready to open or still
 * needing stars. It refreshes on start and on down-panel progress updates. A click opens the chest
 * window with the current chest.
 */
using UnityEngine;
using UnityEngine.UI;
using zoo;
using app;
using System.Collections.Generic;
using utils;
using System.Xml;
using Server;

public class TChestIcon : MonoBehaviour {
	public static TChestIcon instance;

	[Zenject.Inject] private Engine.IUIManager _uiManager;

	[SerializeField] private Button _chestButton;

	[SerializeField] private GameObject _chestOpened;
	[SerializeField] private GameObject _chestClosed;
	[SerializeField] private GameObject _chestNeedStars;

	[SerializeField] private Text _chestStarsCount;

	/// <summary>
	/// Chests keyed by id. A duplicate id in the XML makes Add throw during Start.
	/// </summary>
	Dictionary<int, XmlNode> _chestsData = new Dictionary<int, XmlNode>();
	Dictionary<int, int> _levelIds = new Dictionary<int, int>();

	XmlNode _chest;
	int _previousChestID = -1;

	private bool _needSendDevToDev;

	void Start() {
		instance = this;

		XmlNodeList children = app.Game.instance.gameXML["chests"].ChildNodes;
		foreach(XmlNode child in children) {
			_chestsData.Add(child.attrAsInt("id"), child);
			_levelIds.Add(child.attrAsInt("id"), child.attrAsInt("level_end"));
		}

		updateState(app.Game.instance.user.level);
		
		SyncProgressManager.onProgressUiUpdate += onProgressUiUpdate;
	}

	void onProgressUiUpdate(ProgressUpdateType type){
		
		// Only DownPanel updates refresh the chest; other update types are ignored.
		if(type != ProgressUpdateType.DownPanel){
			
		}else{
				
			Game.instance.user.updateChestProgress();
			updateState(Game.instance.user.currentLevelId);
		}
	}

	private void OnDestroy()
	{
		SyncProgressManager.onProgressUiUpdate -= onProgressUiUpdate;
		instance = null;
	}

	XmlNode getCurrentChestData(int level) {
		// Assumes chest ids run from 0 to Count - 1 in level order. It returns the first chest
		// whose last level is at least level: with ends 10 and 20, level 15 gives chest 1. A level
		// past every end gives null, which hides the icon.
		for (int i = 0; i < _levelIds.Count; i++) {
			if (level <= _levelIds[i])
				return _chestsData[i];
		}

		return null;
	}

	void setChestStatus(ChestStatus status) {

		// Each status shows exactly one of the three chest objects. Only ReadyToOpen lets the
		// button be pressed.
		switch (status) {
			case ChestStatus.ChestNeedStars:
				_chestButton.interactable = false;

				_chestOpened.SetActive(false);
				_chestClosed.SetActive(false);
				_chestNeedStars.SetActive(true);
				break;

			case ChestStatus.ChestOpened:
				_chestButton.interactable = false;

				_chestOpened.SetActive(true);
				_chestClosed.SetActive(false);
				_chestNeedStars.SetActive(false);
				break;

			case ChestStatus.ChestReadyToOpen:
				_chestButton.interactable = true;

				_chestOpened.SetActive(false);
				_chestClosed.SetActive(true);
				_chestNeedStars.SetActive(false);
				break;
		}
	}

	public void onChestClick() {
		_uiManager.showWindow(typeof(Kitchen.ChestOpenWindow)).setData( new object[] { _chest });
	}

	public void updateState(int level) {
		_chest = getCurrentChestData(level);

		if (_chest == null) {
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);
		

		_previousChestID = _chest != null ? _chest.attrAsInt("id"): -1;
		if (app.Game.instance.user.isChestReceived(_chest.attrAsInt("id"))) {
			_needSendDevToDev = false;
			setChestStatus(ChestStatus.ChestOpened);
		}
		else {
			int openStars = app.Game.instance.user.getStars(_chest.attrAsInt("level_start"), _chest.attrAsInt("level_end"));

			if (openStars < _chest.attrAsInt("need_stars")) {
				_needSendDevToDev = true;
				setChestStatus(ChestStatus.ChestNeedStars);

				// Shows earned stars against the requirement, for example 4/9.
				_chestStarsCount.text = openStars + "/" + _chest.attrAsString("need_stars");
			}
			else {
				// _needSendDevToDev is set only when an update finds a chest short of stars. The
				// analytics event therefore fires on the first update that finds the chest ready
				// after that.
				if(_previousChestID == _chest.attrAsInt("id") && _needSendDevToDev){
					DevToDev.CustomEventParams addParams = new DevToDev.CustomEventParams();
					addParams.AddParam("Chest_id", "Chest_"+_chest.attrAsInt("id")+1);
					addParams.AddParam("stars_get", "star_"+openStars);
					analytics.DevToDevController.instance.customEvent("Chest", addParams);
				}
				_needSendDevToDev = false;
				setChestStatus(ChestStatus.ChestReadyToOpen);
			}
		}
	}

	public enum ChestStatus {
		ChestReadyToOpen, 
		ChestOpened,
		ChestNeedStars
	}
}
