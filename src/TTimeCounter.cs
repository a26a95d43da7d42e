/*
 * Drives the level HUD counter. setLevelType picks which widgets are shown (customer counter,
 * lost-customer text, timer, progress bar, essential dish) from the level type and the location
 * XML. start then launches a countdown for timed levels. Each timer tick adds elapsed time to
 * timeLeft, skips time while the kitchen is paused, subtracts app-suspension time measured through
 * OnApplicationPause, and sets finished when the level time is used up. setLevelType must run
 * before start, because start reads the type it sets.
 */
using Engine.Time;
using mapLib;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class TTimeCounter : MonoBehaviour {
	public GameObject timeIcon;
	public GameObject menCounter;
	public GameObject dishHolder;
	public Text timerText;
	public Text menText;
	public Text menLostText;
	public Image progress;
	public Transform ClockArrow;
	public Image essentialDishImage;
	public GameObject clockClip;
	/// <summary>
	/// Only setLevelType resets this flag to false.
	/// </summary>
	public bool finished;
	/// <summary>
	/// Level duration: the location's time attribute plus the kitchen's addTime.
	/// </summary>
	public int time;
	/// <summary>
	/// Accumulates elapsed time, not remaining time; onTimer divides it by 1000 before comparing it
	/// with time.
	/// </summary>
	public int timeLeft;
	private static TTimeCounter _win;
	/// <summary>
	/// Returns the instance cached in Awake, or searches under the kitchen clip when the cache is
	/// empty, which needs TKitchen.instance.
	/// </summary>
	public static TTimeCounter win {
		get {
			if (_win == null) {
				_win = kitchenLib.TKitchen.instance.clip.GetComponentInChildren<TTimeCounter>();
			}
			return _win;
		}
	}
	
	private DoorType _type;
	private Timer     _timer;
	/// <summary>
	/// getTime value at the previous tick; each tick measures from here.
	/// </summary>
	private int       _lastTime;

	private Vector3 _roatatorVector;

	[Inject]
	private readonly Engine.ILog _log = null;

	[Inject]
	private readonly ITimersManager _timersManager = null;

	[Inject]
	private readonly app.ILibrary _library = null;

	public void Awake() {
		_win = this;
		_roatatorVector = Vector3.zero;
	}

	/// <summary>
	/// Stops the timer so no tick fires after the object is gone, then clears the static cache.
	/// </summary>
	public void OnDestroy() {
		if(_timer != null) {
			_timer.stop();
		}

		_win = null;
	}

	/// <summary>
	/// trainingRecipe forces conventional, but the bonus check below tests the incoming type, so a
	/// bonus level is still resolved to time or conventional.
	/// </summary>
	public void setLevelType(DoorType type) {
		_type = kitchenLib.TKitchen.instance.trainingRecipe
			? DoorType.conventional
			: type;
		finished = false;
		time = utils.XmlDataAdapter.attrAsInt(kitchenLib.TKitchen.instance.loc.location.xml, "time") + kitchenLib.TKitchen.instance.addTime;
		timeLeft = 0;

		// A bonus level counts as timed when locXML's time is positive: time=90 gives time, and 0
		// gives conventional.
		if(type == DoorType.bonus) {
			_type = utils.XmlDataAdapter.attrAsInt(kitchenLib.TKitchen.instance.locXML, "time") > 0
				? DoorType.time
				: DoorType.conventional;
		}

		switch (_type) {
			case DoorType.time:
				menCounter.SetActive(false);
				menText.gameObject.SetActive(false);
				menLostText.gameObject.SetActive(false);
				timeIcon.gameObject.SetActive(true);
				timerText.gameObject.SetActive(true);
				progress.gameObject.SetActive(true);
				dishHolder.SetActive(kitchenLib.TKitchen.instance.essentialDishId > 0);
			break;
			case DoorType.conventional:
				menCounter.SetActive(true);
				menText.gameObject.SetActive(true);
				menLostText.gameObject.SetActive(false);
				timeIcon.gameObject.SetActive(false);
				timerText.gameObject.SetActive(false);
				progress.gameObject.SetActive(false);
				dishHolder.SetActive(kitchenLib.TKitchen.instance.essentialDishId > 0);
				break;
			case DoorType.lostClients:
				menCounter.SetActive(true);
				menText.gameObject.SetActive(false);
				menLostText.gameObject.SetActive(true);
				timeIcon.gameObject.SetActive(false);
				timerText.gameObject.SetActive(false);
				progress.gameObject.SetActive(false);
				dishHolder.SetActive(kitchenLib.TKitchen.instance.essentialDishId > 0);
				break;
			// An essential level with a positive location time shows the timer widgets. Otherwise
			// it shows the customer counter, with plain text when possibleToLose is 0 and
			// lost-customer text when it is above 0. The dish holder is always shown.
			case DoorType.essential:
				var isTimed = utils.XmlDataAdapter.attrAsInt(kitchenLib.TKitchen.instance.loc.location.xml, "time") > 0;
				menCounter.SetActive(!isTimed);
				menText.gameObject.SetActive(!isTimed && kitchenLib.TKitchen.instance.possibleToLose == 0);
				menLostText.gameObject.SetActive(!isTimed && kitchenLib.TKitchen.instance.possibleToLose > 0);
				timeIcon.gameObject.SetActive(isTimed);
				timerText.gameObject.SetActive(isTimed);
				progress.gameObject.SetActive(isTimed);
				dishHolder.SetActive(true);

				// Finds the dish among the prod nodes by id; if none matches, the image keeps its
				// previous sprite.
				var dishId = kitchenLib.TKitchen.instance.essentialDishId;
				var prodNodes = utils.XmlDataAdapter.getChildrenOfType(app.Game.instance.gameXML["items"], "prod");
				var dish = prodNodes.Find(x => utils.XmlDataAdapter.attrAsInt(x, "id") == dishId);
				if(dish != null) {
					essentialDishImage.sprite = kitchenLib.uiLib.ItemIcon.getIcon(_library.createObject<Sprite>(utils.XmlDataAdapter.attrAsString(dish, "pic")));
					essentialDishImage.SetNativeSize();
				}
				break;
		}
	}

	/// <summary>
	/// A type with no case here, such as lostClients, runs no timer. essential runs one only when
	/// the location time is positive.
	/// </summary>
	public void start() {
		switch (_type) {
			case DoorType.essential:
				if (utils.XmlDataAdapter.attrAsInt(kitchenLib.TKitchen.instance.loc.location.xml, "time") > 0)
					startLevelTimer();
				break;
			case DoorType.time:
			case DoorType.bonus:
				startLevelTimer();
				break;
			case DoorType.conventional:
				break;
		}
	}

	private void startLevelTimer() {
		_timer = _timersManager.createTimer(time);
		_timer.onTimer += onTimer;
		_timer.start();
		// Taken after start as the baseline for the first tick.
		_lastTime = _timersManager.getTime();
	}

	/// <summary>
	/// Adds the time since the last tick minus any suspension, then resets _pauseTime so it is
	/// subtracted only once. While the kitchen is paused or absent nothing is added, but _lastTime
	/// still moves, so paused spans are dropped. Example: _lastTime 1000, now 5000, _pauseTime 3000
	/// adds 1000. With time 60 the level finishes once timeLeft reaches 60000.
	/// </summary>
	private void onTimer(TimerEvent type) {
		if (kitchenLib.TKitchen.instance != null && !kitchenLib.TKitchen.instance.paused) {
			timeLeft += _timersManager.getTime() - _lastTime - _pauseTime;
			_pauseTime = 0;
		}

		_lastTime = _timersManager.getTime();

		var dt = timeLeft / 1000;
		if (time - dt <= 0) {
			_timer.stop();
			finished = true;
		}
	}
	
	
	private int _pauseStart;
	private int _pauseTime;

	public void OnApplicationPause(bool pause) {
		// Reading win may search for an instance; it is used here only as a presence check.
		if (win == null) {
			return;
		}

		Debug.Log("OnApplicationPause - pause " + pause + " _pauseStart " + _pauseStart);
		executePauseAction(pause);
	}

	/// <summary>
	/// Pausing records a start time only if the kitchen exists and is not paused in game. Resuming
	/// turns a recorded start into _pauseTime for the next tick. A _pauseStart of 0 means nothing
	/// was recorded.
	/// </summary>
	private void executePauseAction(bool pause) {
		if (pause && (kitchenLib.TKitchen.instance != null) && !kitchenLib.TKitchen.instance.paused) {
			_pauseStart = _timersManager.getTime();
		} else if (_pauseStart > 0) {
			_pauseTime = _timersManager.getTime() - _pauseStart;
			_pauseStart = 0;
		}
	}
}
