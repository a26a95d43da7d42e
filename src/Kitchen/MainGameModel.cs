/*
 * Holds the live state of a kitchen level for the UI and raises OnChanged with the field name, old
 * value and new value whenever a property is set, using the public field_ constants as keys. init
 * restarts one shared coroutine that every half second reads the running TKitchen, its progress
 * and TTimeCounter.win, and pushes derived gold, star, happiness, timer and visitor values through
 * the property setters. Most setters notify only on a real change, but startData, isPaused and the
 * three star flags notify on every assignment. pause and setApplicationPause keep the user's pause
 * window and the OS pause apart.
 */
using Engine;
using kitchenLib;
using mapLib;
using Models;
using UnityEngine;
using using_strings;

namespace Kitchen {
	public class MainGameModel : IMainGameModel {
		IUIManager _uiManager;
		readonly IMUser _user;
		readonly ICoroutineHost _coroutineHost;
		readonly ILog _log;
		readonly utils.TSounds _tSounds;

		/// <summary>
		/// Static, so it is shared by every instance; init stops the coroutine stored here before
		/// starting a new listener, which keeps a single polling loop alive across models.
		/// </summary>
		static Coroutine progressCoroutine;

		public const string field_startData = "startData";
		StartKitchenData _startData;
		public const string field_isPaused = "isPaused";
		bool _isPaused;
		public const string field_levelGold = "levelGold";
		int _levelGold;
		public const string field_levelMen = "levelMen";
		int _levelMen;
		public const string field_levelMenLost = "levelMenLost";
		string _levelMenLost = "0/0";
		public const string field_levelEssentialDish = "essentialDish";
		string _essentialDish = "0 / 0";
		public const string field_levelTimer = "levelTimer";
		string _levelTimer = "0";
		public const string field_levelTimerProgress = "levelTimerProgress";
		float _levelTimerProgress;
		public const string field_levelStar0 = "levelStar0";
		bool _levelStar0;
		public const string field_levelStar1 = "levelStar1";
		bool _levelStar1;
		public const string field_levelStar2 = "levelStar2";
		bool _levelStar2;
		public const string field_levelHappiness = "levelHappiness";
		float _levelHappiness;
		public const string field_levelGoldProgress = "levelGoldProgress";
		float _levelGoldProgress;

		public MainGameModel(IUIManager uiManager, IMUser user, TKitchen kitchen, ICoroutineHost coroutineHost, utils.TSounds tSounds, ILog log) {
			_uiManager = uiManager;
			_user=user;
			_coroutineHost=coroutineHost;
			_tSounds=tSounds;
			_log=log;
		}

		//region IObservable
		public System.Action<string, object, object> OnChanged { get; set; }
		//endregion



		//region IMainGameModel
		public void init() {
			if(progressCoroutine != null)
				_coroutineHost.StopCoroutine(progressCoroutine);
			// Stars start true on each init; calculateLevelStarsData turns a flag false once gold
			// passes that star's threshold.
			levelStar2 = levelStar1 = levelStar0 = true;
			progressCoroutine = _coroutineHost.StartCoroutine(progressListener());
		}

		System.Collections.IEnumerator progressListener() {
			// One WaitForSeconds is reused for every tick instead of being allocated on each loop.
			var waiter = new WaitForSeconds(0.5f);
			while(true) {
				var kitchen = TKitchen.instance;
				if(kitchen != null) {
					// Gold and stars update only while the kitchen is not paused; happiness, gold
					// progress, timer and visitor texts below keep updating during a pause.
					if(!kitchen.paused) {
						if(TKitchen.progress != null) {
							levelGold = TKitchen.progress.g;
							calculateLevelStarsData();
						}
					}
					// During a hearts blast the bar shows heartsProgress; otherwise it shows
					// hpCount/maxHpCount clamped to 0..1, e.g. 3 of 5 gives 0.6. With maxHpCount 0
					// the previous value stays.
					if(kitchen.isHeartsBlastActive) {
						levelHappiness = kitchen.heartsProgress;
					} else if (kitchen.maxHpCount != 0) {
						levelHappiness = Mathf.Clamp01((float)kitchen.hpCount/kitchen.maxHpCount);
					}

					if (kitchen.loc != null) {
						// Not clamped: 450 gold against a goldForStar3 of 300 gives 1.5.
						levelGoldProgress = (float)levelGold/kitchen.loc.location.goldForStar3;
					} else
						levelGoldProgress = 0;

					if(TTimeCounter.win != null) {
						// Example: timeLeft 30000 gives 30, so with time 120 the timer shows
						// 120-30 = 90 formatted with ':' and the progress is 30/120 = 0.25.
						var timePassed = TTimeCounter.win.timeLeft/1000;
						levelTimer = utils.DateFormater.secToTimeString(TTimeCounter.win.time-timePassed, ":");
						levelTimerProgress = (float)timePassed/TTimeCounter.win.time;

						// With a loss limit the text shows lost/allowed, e.g. "2/5"; otherwise
						// only the visitor count levelMen is updated.
						if (kitchen.possibleToLose>0)
							levelMenLost = kitchen.visitorsLost + "/" + kitchen.possibleToLose;
						else
							levelMen = kitchen.mansCount;

						// The essential-dish text changes only when the level has an essential
						// dish id above 0, so otherwise it keeps "0 / 0".
						if(kitchen.essentialDishId>0)
							essentialDish = kitchen.essentialDishCount+" / "+kitchen.essentialDishNeed;
					}
				}
				yield return waiter;
			}
		}

		void calculateLevelStarsData() {
			// Without a loaded location there are no thresholds, so the stars keep their current
			// values.
			if (TKitchen.instance.loc == null)
				return;

			var loc = TKitchen.instance.loc.location;

			// True while gold is at or below goldForStar1; e.g. with a threshold of 100, gold 101
			// gives false and the change plays STAR_1 once. A flag going back to true reports the
			// change but plays no sound.
			var newVal = loc.goldForStar1 >= levelGold;
			if(newVal != levelStar0) {
				levelStar0 = newVal;
				if(!levelStar0)//игра началась с пустыми звёздочками, а не закончилась
					_tSounds.PlaySound(sound.SoundConstants.STAR_1);
			}

			newVal = loc.goldForStar2 >= levelGold;
			if(newVal != levelStar1) {
				levelStar1 = newVal;
				if(!levelStar1)
					_tSounds.PlaySound(sound.SoundConstants.STAR_2);
			}

			newVal = loc.goldForStar3 >= levelGold;
			if(newVal != levelStar2) {
				levelStar2 = newVal;
				if(!levelStar2)
					_tSounds.PlaySound(sound.SoundConstants.STAR_3);
			}
		}

		/// <summary>
		/// Notifies even when the same value is assigned; MainGamePresenter reacts to this key by
		/// building the kitchen in the view.
		/// </summary>
		public StartKitchenData startData {
			get {return _startData;}
			set {
				var prevVal = _startData;
				_startData = value;
				OnChanged.safeCall(field_startData, prevVal, _startData);
			}
		}

		/// <summary>
		/// Set true by pause and back to false by the pause window's result callback;
		/// setApplicationPause reads it.
		/// </summary>
		public bool isPaused {
			get {return _isPaused;}
			set {
				var prevVal = _isPaused;
				_isPaused = value;
				OnChanged.safeCall(field_isPaused, prevVal, _isPaused);
			}
		}
		public int levelGold {
			get {return _levelGold;}
			set {
				// The equality check keeps the half-second poll from sending notifications when
				// nothing changed.
				if(_levelGold != value) {
					var prevVal = _levelGold;
					_levelGold = value;
					OnChanged.safeCall(field_levelGold, prevVal, _levelGold);
				}
			}
		}
		public int levelMen {
			get {return _levelMen;}
			set {
				if(_levelMen != value) {
					var prevVal = _levelMen;
					_levelMen = value;
					OnChanged.safeCall(field_levelMen, prevVal, _levelMen);
				}
			}
		}

		public string levelMenLost {
			get {return _levelMenLost;}
			set {
				if (_levelMenLost != value) {
					var prevVal = _levelMenLost;
					_levelMenLost = value;
					OnChanged.safeCall(field_levelMenLost, prevVal, _levelMenLost);
				}
			}
		}

		public string essentialDish {
			get {return _essentialDish;}
			set {
				if(_essentialDish != value) {
					var prevVal = _essentialDish;
					_essentialDish = value;
					OnChanged.safeCall(field_levelEssentialDish, prevVal, _essentialDish);
				}
			}
		}

		public string levelTimer {
			get {return _levelTimer;}
			set {
				if(_levelTimer != value) {
					var prevVal = _levelTimer;
					_levelTimer = value;
					OnChanged.safeCall(field_levelTimer, prevVal, _levelTimer);
				}
			}
		}

		public float levelTimerProgress {
			get {return _levelTimerProgress;}
			set {
				if (_levelTimerProgress != value) {
					var prevVal = _levelTimerProgress;
					_levelTimerProgress = value;
					OnChanged.safeCall(field_levelTimerProgress, prevVal, _levelTimerProgress);
				}
			}
		}

		/// <summary>
		/// The star setters notify on every assignment, so init's reset always emits three events.
		/// </summary>
		public bool levelStar0 {
			get {return _levelStar0;}
			set {
				var prevVal = _levelStar0;
				_levelStar0 = value;
				OnChanged.safeCall(field_levelStar0, prevVal, _levelStar0);
			}
		}
		public bool levelStar1 {
			get {return _levelStar1;}
			set {
				var prevVal = _levelStar1;
				_levelStar1 = value;
				OnChanged.safeCall(field_levelStar1, prevVal, _levelStar1);
			}
		}
		public bool levelStar2 {
			get {return _levelStar2;}
			set {
				var prevVal = _levelStar2;
				_levelStar2 = value;
				OnChanged.safeCall(field_levelStar2, prevVal, _levelStar2);
			}
		}

		public float levelHappiness {
			get {return _levelHappiness;}
			set {
				if(_levelHappiness != value) {
					var prevVal = _levelHappiness;
					_levelHappiness = value;
					OnChanged.safeCall(field_levelHappiness, prevVal, _levelHappiness);
				}
			}
		}

		public float levelGoldProgress {
			get {return _levelGoldProgress;}
			set {
				if(_levelGoldProgress != value) {
					var prevVal = _levelGoldProgress;
					_levelGoldProgress = value;
					OnChanged.safeCall(field_levelGoldProgress, prevVal, _levelGoldProgress);
				}
			}
		}
		//endregion

		public void pause() {
			// Does nothing outside a running kitchen. The window is shown first, and its result
			// callback clears isPaused when it returns.
			if (TKitchen.instance != null) {
				_uiManager//only to pause level
						.showWindow(typeof(PauseWindow), -1, (sender, result) => isPaused = false)
						.setData(this);
				isPaused = true;
			}
		}

		public void setApplicationPause(bool pause) {
			// While the pause window is open, an OS pause or resume leaves the flag, the kitchen and
			// the game pause alone; closing the window clears the flag.
			if (isPaused) {//user pressed pause
				return;
			}

			// Otherwise the OS pause state goes straight to the kitchen, if one exists, and to the
			// global game.
			if(TKitchen.instance != null)
				TKitchen.instance.paused = pause;
			app.Game.instance.paused = pause;//ignore shop pausing
		}

		public void kitchenFinished(KitchenResult kitchenResult) {
			// Reports the level outcome to the UI manager as this model's window result.
			_uiManager.sendWindowResult(this, kitchenResult);
		}

		public void destroy() {
		}
	}
}
