/*
 * Runs the in-game booster panel for three boosters, item codes 203, 204 and 205, which the UI
 * picks by name. Pressing a booster starts a purchase when its count is zero and uses it
 * otherwise. Using one pauses the game and kitchen, shows BonusElementAnimationWindow and applies
 * the effect when that window closes; instant cook and heart blast first call the server's
 * itemsUse. Counts and enabled flags are refreshed whenever an item listed under ingameItems
 * reports a count change, and are published as observable properties through OnChanged. Instant
 * cook runs a timer that Update pauses and resumes with the kitchen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using app;
using Engine;
using Engine.Bindings;
using Engine.Localization;
using Engine.Time;
using itemsLib;
using Kitchen;
using kitchenLib;
using Models;
using Net;
using UnityEngine;
using utils;
using Xmls;
using Zenject;

/// <summary>
/// Acts as its own binding source and observable, so views bound to "self" read the properties
/// below and hear their OnChanged events.
/// </summary>
public class IngameBoosterPanel : MonoBehaviour, IObservable, ISourceProvider {
	/// <summary>
	/// Property names passed as the first OnChanged argument, so a listener can tell which value
	/// changed.
	/// </summary>
	public const string field_isInstantCookActive         = "isInstantCookActive";
	public const string field_instantCookProgress         = "instantCookProgress";
	public const string field_instantDishCount 	          = "instantDishCount";
	public const string field_instantCookCount 	          = "instantCookCount";
	public const string field_heartBlastCount             = "heartBlastCount";

	public BoosterTooltip tooltipInstantDish;
	public BoosterTooltip tooltipInstantCook;
	public BoosterTooltip tooltipHeartBlast;

	private Coroutine _hideTooltipCoroutine;

	/// <summary>
	/// Holds the items that got itemCountChanged appended in Start, so OnDestroy removes that
	/// handler from the same objects.
	/// </summary>
	private List<MItem> _subscribedItems;  // чтобы отписаться

	private Timer _timer;


	/// <summary>
	/// Static, so it outlives the panel: every confirmed booster use sets it false, and OnDestroy
	/// sets it back to true.
	/// </summary>
	public static bool oneTutorOnly = true;

	[Inject]	private IMUser _user;
	[Inject]	private IUIManager _uiManager;

	[Inject]	private GameXmlWrapper _gameXml;
	[Inject]	private ILog _log;
	[Inject]	private ILocalization _localization;
	[Inject]	private IServerFacade _serverFacade;
	[Inject]	private ITimersManager _timersManager;
	[Inject]	private DiContainer _container;


	/// <summary>
	/// The buttons are refreshed before subscribing, so the properties hold current values at once;
	/// each item under ingameItems then also reports its count changes here.
	/// </summary>
	public void Start() {
		checkBoosterButtons();
		_subscribedItems = new List<MItem>();
		XmlDataAdapter.foreachChild(_gameXml["ingameItems"], delegate(XmlNode item) {
			MItem item2 = _user.items.find(XmlDataAdapter.attrAsInt(item, "id"));
			_subscribedItems.Add(item2);
			// Delegate.Combine appends, so handlers already on the item keep running.
			item2.OnChanged = (Action<string, object, object>)Delegate.Combine(item2.OnChanged, new Action<string, object, object>(itemCountChanged));
		});
	}

	/// <summary>
	/// Needs the list built in Start. Delegate.Remove matches on target and method, so a new
	/// delegate for itemCountChanged removes the one added there. The static instant-cook and
	/// instant-dish flags are reset so no booster stays active after the panel is gone, and the
	/// timer callbacks are cleared before stop so none can run against a destroyed panel.
	/// </summary>
	public void OnDestroy() {
		for (int i = 0; i < this._subscribedItems.Count; i++) {
            MItem mitem = this._subscribedItems[i];
            MItem mitem2 = mitem;
            mitem2.OnChanged = (Action<string, object, object>)Delegate.Remove(mitem2.OnChanged, new Action<string, object, object>(this.itemCountChanged));
        }
        TItemDevice.instantCook = false;
		if (TKitchen.instance != null) {
			TKitchen.instance.instantDish = false;
		}
		IngameBoosterPanel.oneTutorOnly = true;
		if (this._timer != null) {
            this._timer.onTimerComplete = null;
            this._timer.onTimer = null;
            this._timer.stop();
        }
	}
	
	/// <summary>
	/// Only "count" changes trigger a refresh, and the refresh re-reads all boosters, not just the
	/// one that changed.
	/// </summary>
	void itemCountChanged(string field, object oldVal, object newVal) {
		if (field == "count") {
			checkBoosterButtons();
		}
	}

	void Update() {
		pausePanelHandler();
	}


	#region PAUSE PANEL

	/// <summary>
	/// Called every frame to keep the instant-cook timer in step with the kitchen's pause flag. It
	/// only pauses a running timer and only resumes a paused one.
	/// </summary>
	void pausePanelHandler() {
		if (TKitchen.instance == null) {
			return;
		}
		if (TKitchen.instance.paused) {
			if (_timer != null && _timer.isStarted && !_timer.isPaused) {
				_timer.pause();
			}
		} else {
			if (_timer != null && _timer.isPaused) {
				_timer.resume();
			}
		}
	}

	#endregion

	#region USERS ACTIONS BEING HANDLED

	/// <summary>
	/// Unknown names map to -1 and are ignored. For example, "heartBlast" with a count of 2 goes to
	/// useHeartBlast, while a count of 0 goes to the purchase flow.
	/// </summary>
	public void ingameBoosterPressed(String boosterName) {
		int code = boosterIdFromName(boosterName);
		
		if (code >= 0) {
			MItem itemModel = _user.items.find(code);

			if (itemModel.count == 0) {
				ingameBoosterBuy(itemModel);
			} else {
				ingameBoosterUse(itemModel);
			}
		}
	}

	void ingameBoosterUse(MItem boost) {
		_log.log("Use booster: " + boost.code);

		switch (boost.code) {
			case 204: {
				useInstantCook(boost);
				break;
			}
			case 205: {
				useInstantDish(boost);
				break;
			}
			case 203: {
				useHeartBlast(boost);
				break;
			}
		}
	}

	/// <summary>
	/// Does nothing while the kitchen's lovedYou flag is set or the highest open level is below 25.
	/// The game stays paused through the server call, and the count is decremented only after the
	/// animation window closes, together with hpMax and unpausing.
	/// </summary>
	void useHeartBlast(MItem boost) {
		if (TKitchen.instance.lovedYou || _user.maxOpenLevelId < 25) {
			return;
		}
		setPause(true);

		_serverFacade.itemsUse(delegate(object res) {
				oneTutorOnly = false;
				_uiManager
					.showWindow(
						typeof(BonusElementAnimationWindow),
						-1,
                        delegate (Window sender, object res2) {
							TKitchen.instance.hpMax(null);
							boost.count--;
							setPause(false);
						}
					)
					.setData(new object[] {new XmlNode[] {boost.xml}});
			},
			null,
			boost.code.ToString()
		);
	}

	/// <summary>
	/// Works as a toggle with no server call and no count change here: a press while instantDish is
	/// on turns it off and unpauses. When it turns on, mouse input is disabled on every child of
	/// the kitchen's item layer once the animation window closes.
	/// </summary>
	void useInstantDish(MItem boost) {
		if (_user.maxOpenLevelId < 39) {
			return;
		}
		if (!TKitchen.instance.instantDish) {
			setPause(true);
			oneTutorOnly = false;
			_uiManager
				.showWindow(
					typeof(BonusElementAnimationWindow),
					-1,
                    delegate (Window sender, object res2) {
						TKitchen.instance.instantDish = true;
						var mainGameView = TKitchen.instance.clip;
						for (int i = 0; i < TKitchen.instance.clip.itemsCount(); i++) {
							ItemView itemView = mainGameView.items_getChild(i).GetComponent<ItemView>();
							if (itemView != null) {
								itemView.mouseEnabled = false;
							} else { 
								ItemDeviceView itemDeviceView = mainGameView.items_getChild(i).GetComponent<ItemDeviceView>();
								itemDeviceView.mouseEnabled = false;
							}
						}

						setPause(false);
					}
				)
				.setData(new object[] {new XmlNode[] {boost.xml}});
		} else {
			setPause(false);
	        TKitchen.instance.instantDish = false;
		}
	}

	/// <summary>
	/// Ignored while instant cook is already on, which keeps two timers from overlapping, and below
	/// level 6.
	/// </summary>
	void useInstantCook(MItem boost) {
		if (TItemDevice.instantCook || _user.maxOpenLevelId < 6) {
            return;
		}
		setPause(true);

		_serverFacade.itemsUse(delegate (object res) {
				oneTutorOnly = false;
				_uiManager
					.showWindow(
						typeof(BonusElementAnimationWindow),
						-1,
                        delegate (Window sender, object res2) {
							onInstantCook(boost);
						}
					)
					.setData(new object[] {new XmlNode[] {boost.xml}});
			},
			null,
			boost.code.ToString()
		);
	}

	/// <summary>
	/// Runs when the animation window closes.
	/// </summary>
	void onInstantCook(MItem boost)
	{
		TItemDevice.instantCook = true;
		// On user level 6 in location 6 the effect applies without decrementing the count.
		if (Game.instance.user.level != 6 || TKitchen.instance.loc.id != 6)
        {
            boost.count--;
        }

        setPause(false);

        isInstantCookActive = true;
        instantCookProgress = 1;
        // Each tick updates progress as 1 - ticks / duration. For example, with a "time" of 30,
        // after 15 ticks the progress is 1 - 15/30 = 0.5.
        _instantCookDuration = XmlDataAdapter.attrAsInt(boost.xml, "time");
        _timer = _timersManager.createTimer(1000, _instantCookDuration);
        _timer.onTimer += delegate(TimerEvent evt) {
            instantCookProgress = 1 - (float)_timer.currentCount / _instantCookDuration;
        };
        _timer.onTimerComplete += delegate(TimerEvent evt) {
            isInstantCookActive = false;
            TItemDevice.instantCook = false;
            // Only on level 6, location 6: unless tutorialState has an int "q1" equal to 1, a
            // second timer of 10 ticks sets instantCookShowTutorial.
            if (_user.level == 6 && TKitchen.instance.loc.id == 6)
            {
                // поднимаем флаг в модели
                if (JsonDataAdapter.hasOwnProperty(_user.tutorialState, "q1") && _user.tutorialState["q1"].IsInt && (int)_user.tutorialState["q1"] == 1)
                {
                    return;
                }
                // Replaces _timer, so OnDestroy stops this follow-up timer rather than the
                // finished one.
                _timer = _timersManager.createTimer(1000, 10);
                _timer.onTimerComplete += delegate(TimerEvent evt2) {
                    TItemDevice.instantCookShowTutorial = true;
                };
                _timer.start();
            }
        };

        _timer.start();  
	}

	/// <summary>
	/// Game and kitchen pause must stay in step; setGameStatus below sets the same two flags.
	/// </summary>
	void setPause(bool pause) {
		Game.instance.paused = pause;
		TKitchen.instance.paused = pause;
	}

	#endregion


	#region ITEMS (IN-GAME BOOSTERS)

	/// <summary>
	/// Maps the UI's booster names to item codes; any other name is logged and returns -1.
	/// </summary>
	int boosterIdFromName(String boosterName) {
		switch (boosterName) {
			case "instantCook": return 204;
			case "instantDish": return 205;
			case "heartBlast": 	return 203;
			default: {
				_log.logErrorFormat("unknown booster name: name={0}", boosterName);
				return -1;
			}
		}
	}

	/// <summary>
	/// If the highest open level is below the item's "level" attribute, the player gets the tooltip
	/// instead. Otherwise the game is paused and a "pack" ItemData goes to a Buy resolved from the
	/// container. Success unpauses and refreshes the buttons; failure only unpauses.
	/// </summary>
	private void ingameBoosterBuy(MItem boostM) {
		if (_user.maxOpenLevelId < XmlDataAdapter.attrAsInt(boostM.xml, "level")) {
			cantBuy(boostM);
		} else {
			setGameStatus(true);

			XmlNode itemNode = _gameXml.getIngameItem(boostM.code);
			ItemData itemData = new ItemData(itemNode, _localization, "pack");
			itemData.item = boostM;

			buy.Buy buy = _container.Resolve<buy.Buy>();

			buy.item(
				itemData,
				delegate() {
					setGameStatus(false);
					checkBoosterButtons();
				},
				delegate() {
					setGameStatus(false);
				},
				false
			);
		}
	}

	void setGameStatus(bool status) {
		TKitchen.instance.paused = Game.instance.paused = status;
	}

	void checkBoosterButtons() {
		XmlDataAdapter.foreachChild(_gameXml["ingameItems"], delegate(XmlNode item) {
			refreshBoosterButtons(XmlDataAdapter.attrAsInt(item, "id"));
		});
	}

	void refreshBoosterButtons(int id) {
		MItem item = _user.items.find(id);

		int count = item.count;
        // Enabled one level before purchase is allowed. For example, with "level" 25 and
        // maxOpenLevelId 24, 24 + 1 >= 25 makes the button enabled, but ingameBoosterBuy's check
        // 24 < 25 shows the can't-buy tooltip.
        bool enabled = _user.maxOpenLevelId + 1 >= XmlDataAdapter.attrAsInt(item.xml, "level");
        switch (id) {
            case 203: {
		        // These fields are written directly, so the enabled flags raise no OnChanged
		        // event, unlike the counts.
		        heartBlastCount = count;
                _heartBlastEnabled = enabled;
			} break;
            case 205:
                {
                    instantDishCount = count;
                    _instantDishEnabled = enabled;
			}
			break;
            case 204:
                {
                    instantCookCount = count;
                    _instantCookEnabled = enabled;
			}
			break;
		}
	}

	private void cantBuy(MItem boostM) {
		showCantBuyItemTooltip(boostM);
	}


	#endregion


	#region Boosters tooltips

	/// <summary>
	/// If the chosen tooltip is already visible, it returns without extending its time. Otherwise
	/// it cancels any pending hide, hides all three tooltips and shows the chosen one for 2
	/// seconds.
	/// </summary>
	void showCantBuyItemTooltip(MItem item) {
		BoosterTooltip tooltip = null;

		switch(item.code) {
			case 205: {
				tooltip = tooltipInstantDish;
			} break;
			case 204: {
				tooltip = tooltipInstantCook;
			} break;
			case 203: {
				tooltip = tooltipHeartBlast;
			} break;
		}

		if (tooltip.gameObject.activeSelf) {
			return;
		}

		tooltip.boosterOpenLevel = XmlDataAdapter.attrAsInt(item.xml, "level");

		if (_hideTooltipCoroutine != null) {
			StopCoroutine(_hideTooltipCoroutine);
		}
		tooltipInstantDish.gameObject.SetActive(false);
		tooltipInstantCook.gameObject.SetActive(false);
		tooltipHeartBlast.gameObject.SetActive(false);
		_hideTooltipCoroutine = StartCoroutine(showTooltip(tooltip));
	}

	/// <summary>
	/// Clears the handle when done, so a later call won't try to stop a finished coroutine.
	/// </summary>
	IEnumerator showTooltip(BoosterTooltip tooltip) {
		tooltip.gameObject.SetActive(true);
		yield return new WaitForSeconds(2);
		tooltip.gameObject.SetActive(false);
		_hideTooltipCoroutine = null;
	}

	#endregion


	#region Getters and setters

	/* instant cook */
	bool _isInstantCookActive;
	/// <summary>
	/// Each observable setter raises OnChanged only when the value actually changes, passing the
	/// field-name constant, the old value and the new value through WindowModelHelper.safeCall.
	/// </summary>
	public bool isInstantCookActive {
		get { return _isInstantCookActive; }
		set {
			if (_isInstantCookActive != value) {
				var oldVal = _isInstantCookActive;
				_isInstantCookActive = value;
				WindowModelHelper.safeCall(OnChanged, field_isInstantCookActive, oldVal, _isInstantCookActive);
			}
		}
	}

	float _instantCookProgress;
	public float instantCookProgress {
		get { 
			return _instantCookProgress; 
		} 
		set {
			if (_instantCookProgress != value) {
				var oldVal = _instantCookProgress;
				_instantCookProgress = value;
				WindowModelHelper.safeCall(OnChanged, field_instantCookProgress, oldVal, _instantCookProgress);
			}
		}
	}

	int _instantCookDuration;

	/* instant dish */
	int _instantDishCount;
	public int instantDishCount {
		get { 
			return _instantDishCount; 
		} 
		set { 
			if (_instantDishCount != value) {
				var oldVal = _instantDishCount;
				_instantDishCount = value;
				WindowModelHelper.safeCall(OnChanged, field_instantDishCount, oldVal, _instantDishCount);
			}
		}
	}

	/* instant cook */
	int _instantCookCount;
	public int instantCookCount {
		get { 
			return _instantCookCount; 
		} 
		set { 
			if (_instantCookCount != value) {
				var oldVal = _instantCookCount;
				_instantCookCount = value;
				WindowModelHelper.safeCall(OnChanged, field_instantCookCount, oldVal, _instantCookCount);
			}
		}
	}

	/* heart blast */
	int _heartBlastCount;
	public int heartBlastCount {
		get { 
			return _heartBlastCount; 
		} 
		set { 
			if (_heartBlastCount != value) {
				var oldVal = _heartBlastCount;
				_heartBlastCount = value;
				WindowModelHelper.safeCall(OnChanged, field_heartBlastCount, oldVal, _heartBlastCount);
			}	
		}
	}

	bool _instantDishEnabled;
	public bool instantDishEnabled {
		get {
			return _instantDishEnabled;
		}
	}

	bool _instantCookEnabled;
	public bool instantCookEnabled {
		get {
			return _instantCookEnabled;
		}
	}

	bool _heartBlastEnabled;
	public bool heartBlastEnabled {
		get {
			return _heartBlastEnabled;
		}
	}

	/// <summary>
	/// The tutorial masks are the parent objects of each booster's tooltip.
	/// </summary>
	public GameObject firstTutorMask {
		get {
			return tooltipInstantCook.transform.parent.gameObject;
		}
	}

	public GameObject secondTutorMask {
		get {
			return tooltipInstantDish.transform.parent.gameObject;
		}
	}
	public GameObject thirdTutorMask {
		get {
			return tooltipHeartBlast.transform.parent.gameObject;
		}
	}

	#endregion


	#region IObservable

	public Action<string, object, object> OnChanged { get; set; }

	#endregion


	#region ISourceProvider
	
	/// <summary>
	/// Only "self" resolves, to this panel; any other name returns null.
	/// </summary>
	public object getSource(string name) {
		if (name == "self") {
			return this;
		}
		return null;
	}
	
	#endregion
}
