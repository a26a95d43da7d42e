/*
 * Holds the state of one door on the map, for either a regular level or a bonus level, and reports
 * every change through OnChanged as a field name with its old and new values. Zenject calls the
 * injected init after construction. init resolves the level model, sets the door type, label and
 * any bonus countdown, and then works out the lock, door and star state in updateContent. A press
 * checks the lock and the level data, then asks map.playerZone to move the character. When the
 * move completes, the game is started if nothing else is in the way. free stops the countdown
 * timer, and update replaces it with a new one.
 */
using System;
using Engine;
using Engine.Localization;
using Engine.Time;
using kitchenLib;
using Kitchen;
using LitJson;
using Models;
using UnityEngine;
using utils;
using app;
using Zenject;
using tutorialLib;
using Xmls;

namespace mapLib
{
    public class TLocation : IObservable 
    {
		/// <summary>
		/// Values that updateContent writes to doorState.
		/// </summary>
		public const int CLOSED_STATE = 1;
		public const int OPEN_STATE = 2;

		public readonly TMap map;
        /// <summary>
        /// The field_ constants are the first argument passed to OnChanged, and listeners tell the
        /// changed property apart by these strings.
        /// </summary>
        public const string field_doorState = "doorState";
        private int _doorState;

        private const string field_doorType = "doorType";
        private DoorType _doorType;

        public const string field_visible = "visible";

        public const string field_lockVisible = "lockVisible";

        public const string field_levelNumber = "levelNumber";
        private string _levelNumber;

        public const string field_timerVisible = "timerVisible";
        private bool _timerVisible;

        public const string field_timerText = "timerText";
        private string _timerText;

        public const string field_starsVisible = "starsVisible";

        public const string field_fireVisible = "fireVisible";
        private bool _fireVisible;

        public const string field_fireHardVisible = "fireHardVisible";
        private bool _fireHardVisible;

        public const string field_star0 = "star0";

        public const string field_star1 = "star1";

        public const string field_star2 = "star2";

        private readonly ILog _log;

        private readonly IGame _game;

        private readonly ILocalization _localization;

        private readonly ITimersManager _timersManager;

        /// <summary>
        /// Zenject fills these injected fields after the constructor has run, so they are null
        /// inside the constructor and can be used from init onward.
        /// </summary>
        [Inject]
        private IMUser _user = null;

        [Inject]
        private GameXmlWrapper _gameXml = null;

        [Inject]
        private MLocationFactory _locationFactory = null;

        [Inject]
        private IUIManager _uiManager = null;

        [Inject]
        private readonly Tutorial _tutorial = null;

        /// <summary>
        /// Level model resolved in init; it is null until init has run.
        /// </summary>
        public MLocation location;

		/// <summary>
		/// Countdown timer of a bonus door; it is null whenever no countdown is running.
		/// </summary>
		private Timer _timer;

		private bool _isLocked;

		private bool _isBonusLevel;

        /// <summary>
        /// Door view bound to this location; position reads its transform.
        /// </summary>
        public Door view;

        public static string NAME = "TLocation";

        /// <summary>
        /// The constructor only stores its arguments, and the model lookup waits for init.
        /// </summary>
        public TLocation(TMap map, int id, bool isBonusLevel, ILog log, IGame game, ILocalization localization, ITimersManager timersManager)
        {
            this.map = map;
			this.id = id;
			_isBonusLevel = isBonusLevel;
			_log = log;
			_game = game;
            _localization = localization;
            _timersManager = timersManager;
        }

		public int id {get; private set;}

		/// <summary>
		/// Receives the field name, the old value and the new value of each change.
		/// </summary>
		public Action<string, object, object> OnChanged {get; set; }

		public bool isLocked 
		{
			get
			{
				return _isLocked;
			}
		}

        public bool isBonusLevel
        {
            get
            {
                return _isBonusLevel;
            }
        }

        /// <summary>
        /// Starts true; it becomes false when a bonus level has no data or its countdown has run
        /// out.
        /// </summary>
        private bool _visible = true;
        public bool visible {
            get {
                return _visible;
            }
            set {
                // Most setters notify even when the value is unchanged, so assigning the same
                // value fires listeners again.
                bool oldValue = _visible;
                _visible = value;
                WindowModelHelper.safeCall(OnChanged, field_visible, oldValue, _visible);
            }
        }

        private bool _lockVisible = true;
        public bool lockVisible {
            get {
                return _lockVisible;
            }
            set {
                bool oldValue = _lockVisible;
                _lockVisible = value;
                WindowModelHelper.safeCall(OnChanged, field_lockVisible, oldValue, _lockVisible);
            }
        }

        public string levelNumber {
            get {
                return _levelNumber;
            }
            set {
                string oldValue = _levelNumber;
                _levelNumber = value;
                WindowModelHelper.safeCall(OnChanged, field_levelNumber, oldValue, _levelNumber);
            }
        }

        public bool timerVisible {
            get {
                return _timerVisible;
            }
            set {
                bool oldValue = _timerVisible;
                _timerVisible = value;
                WindowModelHelper.safeCall(OnChanged, field_timerVisible, oldValue, _timerVisible);
            }
        }

        public string timerText {
            get {
                return _timerText;
            }
            set {
                string oldValue = _timerText;
                _timerText = value;
                WindowModelHelper.safeCall(OnChanged, field_timerText, oldValue, _timerText);
            }
        }

        private bool _starsVisible = true;
        public bool starsVisible {
            get {
                return _starsVisible;
            }
            set {
                bool oldValue = _starsVisible;
                _starsVisible = value;
                WindowModelHelper.safeCall(OnChanged, field_starsVisible, oldValue, _starsVisible);
            }
        }

        public Vector3 position
        {
            get
            {
                // Gives Vector3.zero while no view is attached.
                return view != null ? view.transform.position : Vector3.zero;
            }
        }

        public bool fireVisible {
            get {
                return _fireVisible;
            }
            set {
                // Unlike most setters here, this one notifies only on an actual change.
                if (_fireVisible != value) {
                    bool oldValue = _fireVisible;
                    _fireVisible = value;
                    WindowModelHelper.safeCall(OnChanged, field_fireVisible, oldValue, _fireVisible);
                }
            }
        }

        public bool fireHardVisible {
            get {
                return _fireHardVisible;
            }
            set {
                if (_fireHardVisible != value) {
                    bool oldValue = _fireHardVisible;
                    _fireHardVisible = value;
                    WindowModelHelper.safeCall(OnChanged, field_fireHardVisible, oldValue, _fireHardVisible);
                }
            }
        }

        public int doorState {
            get {
                return _doorState;
            }
            set {
                int oldState = _doorState;
                _doorState = value;
                WindowModelHelper.safeCall(OnChanged, field_doorState, oldState, _doorState);
            }
        }

        public DoorType doorType {
            get {
                return _doorType; 
            }
            set {
                DoorType oldType = _doorType;
                _doorType = value;
                WindowModelHelper.safeCall(OnChanged, field_doorType, oldType, _doorType);
            }
        }

        [Inject]
        public void init()
        {
            // Bonus data is fetched for every id; for a regular level it only reaches
            // updateContent, which does not read it in that case.
            JsonData mapData = _user.getBonusLevelData(id);
            // A bonus level gets a fresh model built from its data, while a regular level is
            // looked up in the user's map by id.
            location = isBonusLevel ? _locationFactory.Create(id, mapData, true) : _user.map.findLocation(id, null);
            setDoorType();
            if(!isBonusLevel){
                // The label is one-based, so id 0 shows "1".
                levelNumber = (id + 1).ToString();
            } else {
                levelNumber = string.Empty;
                // Time left until activedDate, in the same units as serverTime.
                long time = location.activedDate - _game.serverTime;
                // A countdown runs only when bonus data exists and activedDate is still ahead;
                // otherwise the door is hidden.
                if(mapData != null && time > 0L){
                    timerText = createTimerText(time);
                    timerVisible = true;
                    _timer = _timersManager.createTimer(60000, 0);
                    // Each tick of this timer refreshes the countdown text through timerHandler.
                    _timer.onTimer += timerHandler;
                    _timer.start();
                }else{
                    visible = false;
                }
            }
            updateContent(mapData);
        }
	
        private void updateContent(JsonData data)
        {
            // A bonus level is locked when it has no data. A regular level is locked when its id
            // exceeds the smallest of the user's level, postBlockLevel and unlockBlockLevel. For
            // example, with level 12, post 10 and unlock 15 the minimum is 10, so id 11 is locked
            // and id 10 is not.
            _isLocked = isBonusLevel ? data == null : (id > Mathf.Min(_user.level, _user.postBlockLevel, _user.unlockBlockLevel));
            // Only the unlocked current level or an unlocked bonus level gets an open door, and
            // stars are hidden on an open door. With user.level 10, id 10 opens, while id 9 stays
            // closed and shows its stars.
            if(!_isLocked && (id == _user.level || isBonusLevel))
            {
                doorState = OPEN_STATE;
                starsVisible = false;
            }else{
                doorState = CLOSED_STATE;
                starsVisible = true;
            }
            lockVisible = _isLocked;
            updateStars(location.stars);
        }

        /// <summary>
        /// Null data is ignored and leaves everything as it was. Otherwise the door is shown again,
        /// the model is updated, and a new countdown replaces any old one. The lock is recomputed,
        /// and the handler then runs once at once so the text is current without waiting for a
        /// tick.
        /// </summary>
        public void update(JsonData data){
            if(data == null){
                return;
            }
            visible = true;
            location.update(data);
            JsonData mapData = data;
            // Stopping the old timer first keeps its handler from staying subscribed next to the
            // new one.
            free();
            _timer = _timersManager.createTimer(60000, 0);
            _timer.onTimer += timerHandler;
            _timer.start();
            updateContent(mapData);
            timerHandler(Engine.Time.TimerEvent.TIMER);
        }
        
        /// <summary>
        /// Locked doors are not touched. Once serverTime reaches activedDate the door is hidden and
        /// its timer stopped; before that, the text is refreshed.
        /// </summary>
        private void timerHandler(TimerEvent evt){
            if(_isLocked){
                return;
            }
            long time = location.activedDate - _game.serverTime;
            if(time <= 0L){
                visible = false;
                free();
            }else{
                timerText = createTimerText(time);
                timerVisible = true;
            }

        }

        private string createTimerText(long time){
            string format = _localization["BONUS_DOOR_TIMER_FORMAT"];
            // The duration is formatted with "^" between its parts, and after splitting, the parts
            // fill the localized format's placeholders in order.
            string[] param = DateFormater.getFormatedDuration(time, "^").Split('^');
            return string.Format(format, param);
        }

        /// <summary>
        /// Calling this again once the timer is cleared does nothing.
        /// </summary>
        public void free(){
            if(_timer != null){
                _timer.stop();
                _timer.onTimer -= timerHandler;
                _timer = null;
            }
        }

        /// <summary>
        /// Takes the same path as a real press, including every check in onPress.
        /// </summary>
        public void fakePressOnLocation()
        {
            onPress();
        }

        public void MoveCharacterInBackground()
        {
            // The move has no completion callback, so no game is started afterwards.
            map.playerZone.gotoLevel(this, null);
        }

        /// <summary>
        /// Checks run in this order: a locked door logs and stops, and a level without xml shows
        /// the new-level message box. A bonus level moves straight to the door. A regular level is
        /// refused when its code is above postBlockLevel; otherwise it updates the chest icon,
        /// records the target level and notifies before moving.
        /// </summary>
        public void onPress()
        {
			if (_isLocked)
			{
				_log.log("LOCKED");
				return;
			}
            if(location.xml == null)
            {
                _uiManager.showWindow(typeof(TMessageBoxWindow), -1, null).setData(
                    _localization["NEW_LEVEL_TITLE"],
                    _localization["NEW_LEVEL"],
                    null
                );
                return;
            }
            if (isBonusLevel)
            {
				_log.log("KITCHEN START");
                map.playerZone.gotoLevel(this, new Action(onMoveComplete));
            }else{
                if (location.code > _user.postBlockLevel)
                {
                    _log.log("CODE");
                    return;
                }
                if(!isBonusLevel && TChestIcon.instance != null)
                {
                    _log.log("chestIcon.updateState");
                   TChestIcon.instance.updateState(location.code);
                }
                ZonesController.goToLevel = location.code;
                _user.currentLevelId = location.code;
                // This event carries no values, so listeners receive null for both.
                WindowModelHelper.safeCall(OnChanged, "CHECK_SHOP_BUTTON_ANIMATION", null, null);
                map.playerZone.gotoLevel(this, new Action(onMoveComplete));
            }
        }

        private void onMoveComplete()
        {
            // The game starts only if exactly one window is open, the tutorial is hidden and no
            // kitchen instance exists, so a move that ends under another window starts nothing.
            if(_uiManager.openCount == 1 && !_tutorial.Visible && TKitchen.instance == null){
                _game.startGame(map, this);
            }
        }

        /// <summary>
        /// Priority is bonus, then conventional when xml is missing, then lost clients, essential
        /// recipe and time, with conventional as the fallback. For example, xml with lost 0,
        /// essentialId 3 and time 60 gives essential.
        /// </summary>
        private void setDoorType()
        {
            if(isBonusLevel)
            {
                doorType = DoorType.bonus;
            }else if(location.xml == null)
            {
                doorType = DoorType.conventional;
            }else if(location.xml["mans"].attrAsInt("lost") > 0)
            {
                doorType = DoorType.lostClients;
            }else if(location.xml["recipes"].attrAsInt("essentialId") > 0)
            {
                doorType = DoorType.essential;
            } else if (location.xml.attrAsInt("time") > 0){
                doorType = DoorType.time;
            }else
            {
                doorType = DoorType.conventional;
            }
        }

		/// <summary>
		/// Each flag turns on at its threshold: a count of 2 sets star0 and star1, 0 or less sets
		/// none, and above 3 sets all three.
		/// </summary>
		private void updateStars(int count)
		{
			star0 = count >= 1;
			star1 = count >= 2;
			star2 = count >= 3;
		}

        /// <summary>
        /// Reads the model directly rather than the star flags, which change only in updateContent.
        /// </summary>
        public int getStars() {
            return location.stars;
        }


        private bool _star0;
        private bool _star1;
        private bool _star2;

        public bool star0
        {
            get 
            {
                return _star0;
            }
            set
            {
                bool oldValue = _star0;
                _star0 = value;
                WindowModelHelper.safeCall(OnChanged, field_star0, oldValue, _star0);
            }
        }

        public bool star1
        {
            get 
            {
                return _star1;
            }
            set
            {
                bool oldValue = _star1;
                _star1 = value;
                WindowModelHelper.safeCall(OnChanged, field_star1, oldValue, _star1);
            }
        }

        public bool star2
        {
            get 
            {
                return _star2;
            }
            set
            {
                bool oldValue = _star2;
                _star2 = value;
                WindowModelHelper.safeCall(OnChanged, field_star2, oldValue, _star2);
            }
        }
    }
}
