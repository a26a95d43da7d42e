/*
 * Holds the local player's state (currencies, energy, level progress, tasks, offers, social lists
 * and chest progress) and fills it from server-style JSON keyed by short names. `init` first
 * resolves the posts and unlocks services from the container, then runs `update` on the initial
 * response and `changeLanguage` to load limits from the game XML, and finally subscribes to game
 * and progress-sync events. `changeLanguage` and the two block-level properties use those
 * services, so they depend on `init` having run. Most observable setters raise `OnChanged` with
 * the field name, old value and new value, and `update` ends with a `USER_UPDATE` notice. Level
 * results go through `updateLevel`, which advances the level, appends to or improves the map
 * progress list, feeds the chest counters and refreshes the map model, while chests, tasks and
 * items can also be reloaded from the response stored locally under `AI_KEY`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using kitchenLib;
using LitJson;
using utils;
using externalLib;
using Xmls;
using Kitchen;
using mapLib;
using Engine;
using UnityEngine;
using app;
using Engine.Time;
using Server;
using Zenject;
using Progress = kitchenLib.TKitchen.Progress;


namespace Models
{
    public class MUser:BaseUser,IMUser, IObservable
    {
        private readonly GameXmlWrapper _gameXML;
        private readonly IGame _game;
        public const string USER_UPDATE = "userUpdated";

        private readonly FakeOpeningItemUtil _fakeOpeningItemUtil;
        private readonly InteractWithQuiz _interactWithQuiz;
        private readonly MMapFactory _mapFactory;
        private readonly DiContainer _container;
        private readonly OffersXmlWrapper _offersXml;
        private readonly SpecialOffersWrapper _specialOffersXml;
        private readonly ITimersManager _timersManager;
        private readonly ITime _time;

        /// <summary>
        /// Rebuilt by initializationTask from the tasks data, so it stays null until tasks data
        /// first arrives; updateTask and getTask read it without a null check.
        /// </summary>
        private List<Task> _tasks;
        private IPosts _posts;
        private IChests _chests;
        private IUnlocksAll _unlocksAll;
        
        /// <summary>
        /// Post counter, taken from key b under p in update and incremented by openPost;
        /// postBlockLevel reads the post at _post + 1.
        /// </summary>
        private int _post;

        /// <summary>
        /// Starts at -1 until ul is parsed, so unlockBlockLevel reads index 0 as the next unlock;
        /// openUnlock and unlockCountSet move it.
        /// </summary>
        private int _unlock=-1;

        /// <summary>
        /// Set in changeLanguage from the number of child nodes under locations, and maxOpenLevelId
        /// uses one less than it as the last valid index.
        /// </summary>
        private int _maxLevelCount;// Количество локаций зоны в игре

        /// <summary>
        /// Entries carry i (character id) and s (state), taken from key ch under p;
        /// getChiefHelpState falls back to a level comparison when this is null or has no match.
        /// </summary>
        private JsonData[] _chiefHelpsState;
        /// <summary>
        /// Kept so that changeLanguage can reparse the same tasks data against reloaded XML.
        /// </summary>
        private JsonData _currentTasksData;

        /// <summary>
        /// Created once and only cleared and refilled in update, so a reference taken through
        /// firstOffer keeps pointing at the current contents.
        /// </summary>
        private List<JsonData> _firstOffer = new List<JsonData>();
        /// <summary>
        /// Replaced by the whole active actions list from the offers XML whenever that list is
        /// non-null, and checkCurrentFBOffer walks its keys.
        /// </summary>
        public JsonData allOffers;        
        public bool offerForStartLvl_unavailableAfterBuying;

        public JsonData _energySets;

        /// <summary>
        /// Chest progress objects with keys i (id), t and s, where s equal to 2 means received;
        /// replaced from ce under p, either in update or from stored local data.
        /// </summary>
        private List<JsonData> _progressChest;


        private List<BaseUser> _appFriends;
        private List<BaseUser> _noAppFriendsOnline;

        /// <summary>
        /// Only stores the injected services and builds the lottery model, the bank pay offer model
        /// and the bank timer; the posts and unlocks services are resolved later in init.
        /// </summary>
        public MUser(GameXmlWrapper gameXml, IGame game, ILog log,FakeOpeningItemUtil fakeOpeningItemUtil, InteractWithQuiz interactWithQuiz, MMapFactory mapFactory, DiContainer container, OffersXmlWrapper offersXml, SpecialOffersWrapper specialOffersXml, IChests chests, ITimersManager timersManager, ITime time):base(log)
        {
            _gameXML = gameXml;
            _game = game;
            _fakeOpeningItemUtil = fakeOpeningItemUtil;
            _interactWithQuiz = interactWithQuiz;
            _mapFactory = mapFactory;
            _container = container;
            _offersXml = offersXml;
            _specialOffersXml = specialOffersXml;
            _chests = chests;
            _time = time;
            _timersManager = timersManager;
            lotteryModel = new LotteryModel(_timersManager);
            nPayOfferModel = new BankNPayOfferModel();
			bankTimer = new TimerUpdateHelper(_timersManager);
        }

        #region observable

        /// <summary>
        /// Observers get the field name, old value and new value; calls go through
        /// WindowModelHelper.safeCall, and some notices pass null or true for both values.
        /// </summary>
        public System.Action<string, object,object> OnChanged { get; set; }
        #endregion
        /// <summary>
        /// Returns the raw post counter that update sets and openPost increments.
        /// </summary>
        public int byePostCount()
        {
            return _post;
        }
		
		public int tournamentGameCounter { get; set; }

        public LotteryModel lotteryModel { get; set; }
        public BankNPayOfferModel nPayOfferModel { get; set; }
		public float bankFactor { get; set; }

        /// <summary>
        /// Persisted in PlayerPrefs, not in this object; a missing key reads as 1, so the flag is
        /// true until onFlashVarsUpdateHandler stores 0.
        /// </summary>
        public bool isFbRewardCanBeReceived
        {
            get { return PlayerPrefs.GetInt("KEY_FB_REWARD_CAN_BE_RECEIVED", 1) == 0 ? false : true; }
            private set { PlayerPrefs.SetInt("KEY_FB_REWARD_CAN_BE_RECEIVED", value ? 1 : 0); }
        }

        public int maxLevelCount
        {
            get { return _maxLevelCount; }
        }

        public MMap map { get; set; }
		public TimerUpdateHelper bankTimer { get; set; }

        public MItems items { get; private set; } // Объект магазина

        public List<Task> tasks // Список активных задач
        {
            get { return _tasks; }
        }

        public JsonData offerBuyAgain { get; set; }

        private const int ACTIVE_TASK_COUNT = 3; // Количество доступных к прохождению заданий

        public JsonData actions { get; private set; } // Список доступных действий (Окон)
        public JsonData dailyBonusData { get; private set; }

        public bool openFirstOffer { get; private set; }
        public bool openForPayers { get; private set; }
        public List<JsonData> firstOffer
        {
            get { return _firstOffer; }
        } // Информация о первом предложении (Окно первого предложения)
        public JsonData secondOffer { get; private set; } // Информация о втором предложении
        public JsonData beginnersKitOffer { get; set; } // Информация о третьем смущающем предложении (типа стретовой)
        public JsonData goodBeginnerSetOffer { get; set; } // второй предложень новчку
        public JsonData superBeginnerSetOffer { get; set; } // последний предложень новчку
        public JsonData offerAfterLose { get; private set; } // окно, появляющееся после проигрыша  ("Это ты получишь за 24 часа выдачи специального предложения или увеличения банка")
        public JsonData startLvlOffer { get; set; }
        public List<JsonData> listOfferFB { get; set; }

        public int activeOfferFB { get; set; }

        public bool showUpdateWin { get; private set; }

        public JsonData energySets
        {
            get { return _energySets; }
            set { _energySets = value; }
        }

        public List<JsonData> friendsWhomISentPremiumRequest { get; set; }
        public int premiumRequestCount { get; private set; }
        public int maxAskPremiumItems { get; set; }
        public int currentAskPremiumItems { get; set; }
        public int haveAsksPremiumItems { get; set; }
        public JsonData activeActionsList { get; set; }
        public JsonData offerAfterLoseActive { get; set; }
        public JsonData inActiveOffers { get; set; }
        public int secondsToUpdate { get; set; }
        public JsonData[] appPlayersTourney { get; set; }
        public JsonData appUserTourney { get; set; }
        public int energyAddTime { get; set; } // Время через которое восполняется энергия

        public List<JsonData> chest
        {
            get { return _progressChest; }
        }

        public List<BaseUser> appFriends
        {
            get { return _appFriends; }
            set { _appFriends = value; }
        }

        public List<BaseUser> noAppFriendsOnline
        {
            get { return _noAppFriendsOnline; }
            set { _noAppFriendsOnline = value; }
        }

        public int unlockCount
        {
            get { return _unlock; }
        }

        public int maxOpenLevelId
        {
            // Smallest of four caps: the level of the next unlock, the level of the next post, the
            // player's level and the last location index. For example, unlockBlockLevel 40,
            // postBlockLevel 30, level 35 and 100 locations give 30; a block level with no further
            // entry returns int.MaxValue and drops out of the minimum.
            get { return Mathf.Min(unlockBlockLevel, postBlockLevel, level, (maxLevelCount - 1)); }
        }

        public bool isVipActiveNow
        {
            get
            {
                // Active only when vip info has an integer c greater than the current unix
                // timestamp; a missing or non-integer c counts as inactive.
                var isActive = false;
                if (vipStatusInfo.hasOwnProperty("c") && vipStatusInfo["c"].IsInt)
                {
                    var time = vipStatusInfo["c"].toInt();
                    isActive = time > _time.unixTimeStamp();
                }

                return isActive;
            }
        }

        private const string USER_KEY_PAYER = "USER_KEY_PAYER";
        public bool isPayer
        {
            // PlayerPrefs-backed like the reward flag, but a missing key reads as 0, so a new
            // install starts as a non-payer.
            get { return PlayerPrefs.GetInt(USER_KEY_PAYER, 0) == 0 ? false : true; }
            set { PlayerPrefs.SetInt(USER_KEY_PAYER, value ? 1 : 0); }
        }

        /// <summary>
        /// Returns false when offerId is in the inactive list and true otherwise, including when
        /// the list is null. Ids 1015 and 1016 are handled as a pair: if either one is inactive,
        /// both report inactive. For example, with 1016 in inActiveOffers, asking for 1015 returns
        /// false.
        /// </summary>
        public bool isOneTimeOfferActive(string offerId)
        {
            if (inActiveOffers!=null)
            {

                foreach (var inActiveOffer in inActiveOffers)
                {
                    if ((offerId == "1015" || offerId == "1016") && (inActiveOffer.ToString()=="1015" || inActiveOffer.ToString()=="1016") )
                    {
                        return false;
                    }
                    if ( inActiveOffer.ToString() == offerId )
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Linear search by uid; returns null when the friend list is null or no friend matches.
        /// </summary>
        public BaseUser getAppFriend(string id)
        {
            if (appFriends!=null)
            {
                foreach (var appFriend in appFriends)
                {
                    if (appFriend.uid==id)
                    {
                        return appFriend;
                    }
                }
            }
            return null;
        }

        private const string FIELD_GOLD = "gold";
        private int _gold;
        public int gold
        {
            get { return _gold; }
            // Each assignment raises OnChanged even when the value is unchanged, then refreshes
            // the top panel texts when that panel exists; money, starKeys and energy behave the
            // same way.
            set
            {
                int oldValue = _gold;
                _gold = value;
                WindowModelHelper.safeCall(OnChanged,FIELD_GOLD,oldValue,_gold);
                if (TUpPanel.instance)
                    TUpPanel.instance.updateTexts();
            }
        }

        private const string field_money = "money";
        private int _money;
        public int money
        {
            get { return _money; }
            set
            {
                int oldValue = _money;
                _money = value;
                WindowModelHelper.safeCall(OnChanged,field_money,oldValue,_money);
                if (TUpPanel.instance)
                    TUpPanel.instance.updateTexts();
            }
        }

        public const string field_spentMoneyByLevel = "spentMoneyByLevel";
        private int _spentMoneyByLevel;
        public int spentMoneyByLevel
        {
            get { return _spentMoneyByLevel; }
            // Unlike the other counters, this setter notifies only when the value actually
            // changes.
            set
            {
                if (_spentMoneyByLevel!=value)
                {
                    int oldValue = _spentMoneyByLevel;
                    _spentMoneyByLevel = value;
                    WindowModelHelper.safeCall(OnChanged,field_spentMoneyByLevel,oldValue,_spentMoneyByLevel);
                }
            }
        }

        private const string field_starKeys = "starKeys";
        private int _starKeys;
        public int starKeys
        {
            get { return _starKeys; }
            set
            {
                int oldValue = _starKeys;
                _starKeys = value;
                WindowModelHelper.safeCall(OnChanged,field_starKeys,oldValue,_starKeys);
                if (TUpPanel.instance)
                    TUpPanel.instance.updateTexts();
            }
        }

        private const string field_energyTime = "energyTime";
        private int _energyTime;
        public int energyTime
        {
            get { return _energyTime; }
            set
            {
                int oldValue = _energyTime;
                _energyTime = value;
                WindowModelHelper.safeCall(OnChanged,field_energyTime,oldValue,_energyTime);
            }
        }

        private const string field_errorEnergyTime = "errorEnergyTime";
        private int _errorEnergyTime;
        public int errorEnergyTime
        {
            get { return _errorEnergyTime; }
            set
            {
                int oldValue = _errorEnergyTime;
                _errorEnergyTime = value;
                WindowModelHelper.safeCall(OnChanged,field_errorEnergyTime,oldValue,_errorEnergyTime);
            }
        }

        private const string field_stopPEPack = "stopPEPack";
        private bool _stopPEPack;
        public bool stopPEPack
        {
            get { return _stopPEPack; }
            set
            {
                bool oldValue = _stopPEPack;
                _stopPEPack = value;
                WindowModelHelper.safeCall(OnChanged,field_stopPEPack,oldValue,_stopPEPack);
            }
        }
        private const string field_maxEnergy = "maxEnergy";
        private int _maxEnergy;
        public int maxEnergy
        {
            get { return _maxEnergy; }
            set
            {
                int oldValue = _maxEnergy;
                _maxEnergy = value;
                WindowModelHelper.safeCall(OnChanged,field_maxEnergy,oldValue,_maxEnergy);
            }
        }

        private const string field_energy = "energy";
        private int _energy;
        public int energy
        {
            get { return _energy; }
            set
            {
                int oldValue = _energy;
                _energy = value;
                WindowModelHelper.safeCall(OnChanged,field_energy,oldValue,_energy);
                if (TUpPanel.instance)
                    TUpPanel.instance.updateTexts();
            }
        }

        private const string field_hero = "hero";
        private uint _hero;
        public uint hero
        {
            get { return _hero; }
            set
            {
                uint oldValue = _hero;
                _hero = value;
                WindowModelHelper.safeCall(OnChanged,field_hero,oldValue,_hero);
            }
        }

        private const string field_tutorialState = "tutorialState";
        private JsonData _tutorialState;
        public JsonData tutorialState
        {
            get { return _tutorialState; }
            set
            {
                JsonData oldValue = _tutorialState;
                _tutorialState = value;
                WindowModelHelper.safeCall(OnChanged,field_tutorialState,oldValue,_tutorialState);
            }
        }

        private const string field_sendGift = "sendGift";
        private List<JsonData> _sendGift;
        public List<JsonData> sendGift
        {
            get { return _sendGift; }
            set
            {
                List<JsonData> oldValue = _sendGift;
                _sendGift = value;
                WindowModelHelper.safeCall(OnChanged,field_sendGift,oldValue,_sendGift);
            }
        }

        public const string field_unlocksHelpers = "unlocksHelpers";
        private List<JsonData> _unlocksHelpers;
        public List<JsonData> unlocksHelpers
        {
            get { return _unlocksHelpers; }
            set
            {
                List<JsonData> oldValue = _unlocksHelpers;
                _unlocksHelpers = value;
                WindowModelHelper.safeCall(OnChanged,field_unlocksHelpers,oldValue,_unlocksHelpers);
            }
        }

        public const string field_friendsWhoAreAskingForEnergy = "friendsWhoAreAskingForEnergy";
        private List<JsonData> _friendsWhoAreAskingForEnergy;
        public List<JsonData> friendsWhoAreAskingForEnergy
        {
            get { return _friendsWhoAreAskingForEnergy; }
            set
            {
                List<JsonData> oldValue = _friendsWhoAreAskingForEnergy;
                _friendsWhoAreAskingForEnergy = value;
                WindowModelHelper.safeCall(OnChanged,field_friendsWhoAreAskingForEnergy,oldValue,_friendsWhoAreAskingForEnergy);
            }
        }

        public const string field_friendsWhoHaveHelpedMe = "friendsWhoHaveHelpedMe";
        private List<JsonData> _friendsWhoHaveHelpedMe;
        public List<JsonData> friendsWhoHaveHelpedMe
        {
            get { return _friendsWhoHaveHelpedMe; }
            set
            {
                List<JsonData> oldValue = _friendsWhoHaveHelpedMe;
                _friendsWhoHaveHelpedMe = value;
                WindowModelHelper.safeCall(OnChanged,field_friendsWhoHaveHelpedMe,oldValue,_friendsWhoHaveHelpedMe);
            }
        }

        public const string field_friendsWhoHaveHelpedMePremium = "friendsWhoHaveHelpedMePremium";
        private List<JsonData> _friendsWhoHaveHelpedMePremium;
        public List<JsonData> friendsWhoHaveHelpedMePremium
        {
            get { return _friendsWhoHaveHelpedMePremium; }
            set
            {
                List<JsonData> oldValue = _friendsWhoHaveHelpedMePremium;
                _friendsWhoHaveHelpedMePremium = value;
                WindowModelHelper.safeCall(OnChanged,field_friendsWhoHaveHelpedMePremium,oldValue,_friendsWhoHaveHelpedMePremium);
            }
        }

        private const string field_friendsWhomISentEnergyRequest = "friendsWhomISentEnergyRequest";
        private List<JsonData> _friendsWhomISentEnergyRequest;
        public List<JsonData> friendsWhomISentEnergyRequest
        {
            get { return _friendsWhomISentEnergyRequest; }
            set
            {
                List<JsonData> oldValue = _friendsWhomISentEnergyRequest;
                _friendsWhomISentEnergyRequest = value;
                WindowModelHelper.safeCall(OnChanged,field_friendsWhomISentEnergyRequest,oldValue,_friendsWhomISentEnergyRequest);
            }
        }

        public const string field_friendsWhoAreAskingForPremium = "friendsWhoAreAskingForPremium";
        private List<JsonData> _friendsWhoAreAskingForPremium;
        public List<JsonData> friendsWhoAreAskingForPremium
        {
            get { return _friendsWhoAreAskingForPremium; }
            set
            {
                List<JsonData> oldValue = _friendsWhoAreAskingForPremium;
                _friendsWhoAreAskingForPremium = value;
                WindowModelHelper.safeCall(OnChanged,field_friendsWhoAreAskingForPremium,oldValue,_friendsWhoAreAskingForPremium);
            }
        }

        private const string field_unlocks = "unlocks";
        private JsonData[] _unlocks;
        public JsonData[] unlocks
        {
            get { return _unlocks; }
            set
            {
                JsonData[] oldValue = _unlocks;
                _unlocks = value;
                WindowModelHelper.safeCall(OnChanged,field_unlocks,oldValue,_unlocks);
            }
        }

        private const string field_unlimitedEnergyTime = "unlimitedEnergyTime";
        private int _unlimitedEnergyTime;
        public int unlimitedEnergyTime
        {
            get { return _unlimitedEnergyTime; }
            set
            {
                int oldValue = _unlimitedEnergyTime;
                _unlimitedEnergyTime = value;
                WindowModelHelper.safeCall(OnChanged,field_unlimitedEnergyTime,oldValue,_unlimitedEnergyTime);
            }
        }

        private const string field_regTime = "regTime";
        private long _regTime;
        public long regTime
        {
            get { return _regTime; }
            set
            {
                long oldValue = _regTime;
                _regTime = value;
                WindowModelHelper.safeCall(OnChanged,field_regTime,oldValue,_regTime);
            }
        }

        private const string field_vipStatusInfo = "vipStatusInfo";
        private JsonData _vipStatusInfo = new JsonData();
        public JsonData vipStatusInfo
        {
            // A value that isn't a JSON object is swapped for a new JsonData on read, so
            // isVipActiveNow can query keys on it; the swap raises no OnChanged.
            get
            {
                if (!_vipStatusInfo.IsObject)
                {
                    _vipStatusInfo = new JsonData();
                }
                return _vipStatusInfo;
            }
            set
            {
                JsonData oldValue = _vipStatusInfo;
                _vipStatusInfo = value;
                WindowModelHelper.safeCall(OnChanged,field_vipStatusInfo,oldValue,_vipStatusInfo);
            }
        }

        private const string field_needShowBDWin = "needShowBDWin";
        private int _needShowBDWin;
        public int needShowBDWin
        {
            get { return _needShowBDWin; }
            set
            {
                int oldValue = _needShowBDWin;
                _needShowBDWin = value;
                WindowModelHelper.safeCall(OnChanged,field_needShowBDWin,oldValue,_needShowBDWin);
            }
        }

        private const string field_serverBirthDay = "serverBirthDay";
        private string _serverBirthDay;
        public string serverBirthDay
        {
            get { return _serverBirthDay; }
            set
            {
                string oldValue = _serverBirthDay;
                _serverBirthDay = value;
                WindowModelHelper.safeCall(OnChanged,field_serverBirthDay,oldValue,_serverBirthDay);
            }
        }

        private const string field_needSendName = "needSendName";
        private bool _needSendName;
        public bool needSendName
        {
            get { return _needSendName; }
            set
            {
                bool oldValue = _needSendName;
                _needSendName = value;
                WindowModelHelper.safeCall(OnChanged,field_needSendName,oldValue,_needSendName);
            }
        }

        private const string field_heartBlastTournament = "heartBlastTournament";
        private int _heartBlastTournament;
        public int heartBlastTournament
        {
            get { return _heartBlastTournament; }
            set
            {
                int oldValue = _heartBlastTournament;
                _heartBlastTournament = value;
                WindowModelHelper.safeCall(OnChanged,field_heartBlastTournament,oldValue,_heartBlastTournament);
            }
        }

        private const string field_bankFactorTime = "bankFactorTime";
        private int _bankFactorTime;
        public int bankFactorTime
        {
            get { return _bankFactorTime; }
            // A positive value starts the bank timer for that many seconds with bankStartCallback,
            // and zero or less destroys the timer and puts bankFactor back to 1; observers are
            // notified after the timer change.
            set{
                int oldValue = _bankFactorTime;
                _bankFactorTime = value;
				if (_bankFactorTime > 0)
					bankTimer.startTimer(_bankFactorTime,bankStartCallback);
				else
				{
					bankTimer.destroyCl();
					bankFactor = 1;
				}
                WindowModelHelper.safeCall(OnChanged,field_bankFactorTime,oldValue,_bankFactorTime);
            }
        }
		/// <summary>
		/// Writes the reported seconds to the backing field directly, bypassing the setter, so
		/// ticks neither restart the timer nor raise OnChanged; at 0 the factor returns to 1.
		/// </summary>
		private void bankStartCallback(int seconds)
		{
			_bankFactorTime = seconds;
			if (_bankFactorTime == 0)
				bankFactor = 1;
		}

        /// <summary>
        /// True only for an entry whose i matches and whose s is 2; _progressChest must already be
        /// loaded.
        /// </summary>
        public bool isChestReceived(int id)
        {
            for (int i = 0; i < _progressChest.Count; i++)
            {
                var item = _progressChest[i];
                if ((int)item["i"] == id && (int)item["s"] == 2)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sets s to 2 on the first entry with a matching i and stops. With no match, it appends a
        /// new object with i set to the id, t set to 0 and s set to 2, so repeated calls for the
        /// same id add one entry at most.
        /// </summary>
        public void setChestReceived(int id)
        {
            for (int i = 0; i < _progressChest.Count; i++)
            {
                var item = _progressChest[i];
                if ((int)item["i"] == id)
                {
                    item["s"] = 2;
                    return;
                }
            }
            var tmp = new JsonData();
            tmp.SetJsonType(JsonType.Object);
            tmp["i"] = new JsonData(id);
            tmp["t"] = new JsonData(0);
            tmp["s"] = new JsonData(2);
            _progressChest.Add(tmp);
        }
        public const string field_updateMessagesCount = "updateMessagesCount";
        /// <summary>
        /// Notifies with null values under updateMessagesCount so observers recount messages;
        /// openUnlock calls it after clearing the helpers.
        /// </summary>
        public void updateMessages()
        {
            WindowModelHelper.safeCall(OnChanged,field_updateMessagesCount,null,null);
        }

        /// <summary>
        /// Sums s over the inclusive index range and skips indexes past the progress list and null
        /// entries. For example, stars 3, 2, 1 with the range 1 to 5 give 2 + 1 = 3.
        /// </summary>
        public int getStars(int startLevel, int finishLevel)
        {
            int count = 0;
            for (int i = startLevel; i <= finishLevel; i++)
            {
                if (i < _mapProgres.Count)
                {
                    var data = _mapProgres[i];
                    if (data != null)
                    {
                        count += (int)data["s"];
                    }
                }
            }
            return count;
        }
        private const string field_level = "level";
        private int _level;
        public int level
        {
            get { return _level; }
            // The lottery model gets the new level before observers are notified.
            set
            {
                int oldValue = _level;
                _level = value;
                if (lotteryModel != null)
                {
                    lotteryModel.updateActiveState(value);
                }
                WindowModelHelper.safeCall(OnChanged,field_level,oldValue,_level);
            }
        }

        public int gender { get; set; }

        private const string field_currentLevelId = "currentLevelId";
        private int _currentLevelId;
        public int currentLevelId
        {
            get { return _currentLevelId; }
            set
            {
                int oldValue = _currentLevelId;
                _currentLevelId = value;
                WindowModelHelper.safeCall(OnChanged,field_currentLevelId,oldValue,_currentLevelId);
            }
        }

        private const string field_completeTask = "completeTask";
        private List<Task> _completeTask;
        public List<Task> completeTask
        {
            get { return _completeTask; }
            set
            {
                List<Task> oldValue = _completeTask;
                _completeTask = value;
                WindowModelHelper.safeCall(OnChanged,field_completeTask,oldValue,_completeTask);
            }
        }

        public const string field_gifts = "gifts";
        private List<JsonData> _gifts;
        public List<JsonData> gifts
        {
            get { return _gifts; }
            set
            {
                List<JsonData> oldValue = _gifts;
                _gifts = value;
                WindowModelHelper.safeCall(OnChanged,field_gifts,oldValue,_gifts);
            }
        }

        public const string field_notifyMessages = "notifyMessages";
        private List<JsonData> _notifyMessages;
        public List<JsonData> notifyMessages
        {
            get { return _notifyMessages; }
            set
            {
                List<JsonData> oldValue = _notifyMessages;
                _notifyMessages = value;
                WindowModelHelper.safeCall(OnChanged,field_notifyMessages,oldValue,_notifyMessages);
            }
        }

        public const string field_unlocksAskers = "unlocksAskers";
        private List<JsonData> _unlocksAskers;
        public List<JsonData> unlocksAskers
        {
            get { return _unlocksAskers; }
            set
            {
                List<JsonData> oldValue = _unlocksAskers;
                _unlocksAskers = value;
                WindowModelHelper.safeCall(OnChanged,field_unlocksAskers,oldValue,_unlocksAskers);
            }
        }

        private const string field_viralQuestInfo = "viralQuestInfo";
        private JsonData _viralQuestInfo = new JsonData();
        public JsonData viralQuestInfo
        {
            get { return _viralQuestInfo; }
            set
            {
                JsonData oldValue = _viralQuestInfo;
                _viralQuestInfo = value;
                WindowModelHelper.safeCall(OnChanged,field_viralQuestInfo,oldValue,_viralQuestInfo);
            }
        }

        /// <summary>
        /// Looks for the offer in allOffers whose key parses to activeOfferFB. Key 1000 maps to
        /// FirstOfferPopup with the global user's firstOffer list, any other match maps to
        /// TOfferAfterBank with that offer's data, and null means no key matched.
        /// </summary>
        public Dictionary<Type, object> checkCurrentFBOffer()
        {
            foreach (KeyValuePair<string,JsonData> offer in allOffers)
            {
                if (Convert.ToInt32(offer.Key)==activeOfferFB)
                {
                    if (offer.Key=="1000")
                    {
                        return new Dictionary<Type, object>{{typeof(FirstOfferPopup),Game.instance.user.firstOffer}};
                    }
                    return new Dictionary<Type, object>{{typeof(TOfferAfterBank),allOffers[offer.Key]}};
                }
            }
            return null;
        }

        /// <summary>
        /// Order matters: the posts and unlocks services must be resolved before update and
        /// changeLanguage use them. Handlers are removed before they are added, so calling init
        /// again leaves one subscription each.
        /// </summary>
        public void init(JsonData result)
        {
            _posts = _container.Resolve<IPosts>();
            _unlocksAll = _container.Resolve<IUnlocksAll>();
            secondOffer = new JsonData();
            secondOffer.SetJsonType(JsonType.Object);
            update(result);
            changeLanguage();
            Game.instance.OnChanged -= onFlashVarsUpdateHandler;
            Game.instance.OnChanged += onFlashVarsUpdateHandler;
            SyncProgressManager.onProgressUiUpdate -= onProgressUiUpdate;
            SyncProgressManager.onProgressUiUpdate += onProgressUiUpdate;
        }

        /// <summary>
        /// Only WithoutUi reloads items from stored data; other update types are ignored here.
        /// </summary>
        private void onProgressUiUpdate(ProgressUpdateType type)
        {
            switch (type)
            {
                case ProgressUpdateType.WithoutUi:
                    updateItemsProgress(); //На всякий пожарный покукарекем итемы обновляем. Вдруг серв затупит и итемы не перепишет.
                    break;
            }
        }

        /// <summary>
        /// Reads vq from local data under an empty section key and leaves viralQuestInfo unchanged
        /// when nothing usable is stored.
        /// </summary>
        public void updateViralQuestProgress()
        {
            var vqProgress = LocalDataManager.getDataByKey(string.Empty, "vq") as JsonData;
			if (vqProgress != null)
			{
				viralQuestInfo = vqProgress;
			}
        }

        /// <summary>
        /// Parses the stored response and replaces chest progress from response.p.ce when that key
        /// exists; otherwise the current list is kept.
        /// </summary>
        public void updateChestProgress()
        {
            var localData = Json.ToObject(LocalDataManager.getPrefsData("AI_KEY"));
            if (localData["response"]["p"].hasOwnProperty("ce"))
            {
                _progressChest =
                    new List<JsonData>(
                        ((JsonData)localData["response"]["p"]["ce"]).toArray());
            }
        }

        /// <summary>
        /// Rebuilds tasks from the stored response's t key, which also recomputes the
        /// completed-task list.
        /// </summary>
        public void updateTasksProgress()
        {
            var localData = Json.ToObject(LocalDataManager.getPrefsData("AI_KEY"));
            if (localData["response"].hasOwnProperty("t"))
            {
                initializationTask(localData["response"]["t"]);
            }
        }

        /// <summary>
        /// Replaces the item model from the stored response's i key when that key is present.
        /// </summary>
        public void updateItemsProgress()
        {
            var localData = Json.ToObject(LocalDataManager.getPrefsData("AI_KEY"));
            if (localData["response"].hasOwnProperty("i"))
            {
                items = new MItems(localData["response"]["i"], _gameXML);
            }
        }

        /// <summary>
        /// Applies only the keys the response carries, so absent keys leave earlier values in
        /// place. The bank pay offer is the exception: it is deactivated when bp is missing. A null
        /// response is ignored without any notification.
        /// </summary>
        public void update(JsonData serverObj)
        {
            if (serverObj == null)
                return;
            // The u object carries per-user counters and flags under short keys.
            if (serverObj.hasOwnProperty("u"))
            {
                JsonData userData = serverObj["u"];

                if (userData.hasOwnProperty("g"))
                {
                    // Dashes are removed first; a digits-only result is parsed as it stands, and
                    // any other string goes through Rijndael decryption before parsing. For
                    // example, -150 becomes 150.
                    var tmp = userData["g"].ToString().Replace("-", string.Empty);
                    gold = tmp.All(char.IsDigit)
                        ? int.Parse(tmp)
                        : int.Parse(SecureData.DecryptRijndael(tmp, "needToOverrideSalt"));
                }

                if (userData.hasOwnProperty("m"))
                {
                    var tmp = userData["m"].ToString().Replace("-", string.Empty);
                    money = tmp.All(char.IsDigit)
                        ? int.Parse(tmp)
                        : int.Parse(SecureData.DecryptRijndael(tmp, "needToOverrideSalt"));
                }


                if (userData.hasOwnProperty("k"))
                {
                    starKeys = (int) userData["k"];
                }

                if (userData.hasOwnProperty("e"))
                {
                    energy = (int) userData["e"];
                }

                if (userData.hasOwnProperty("et"))
                {
                    energyTime = int.Parse(userData["et"].ToString());
                }

                if (userData.hasOwnProperty("ls"))
                {
                    errorEnergyTime = (int) userData["ls"];
                }

                if (userData.hasOwnProperty("bl"))
                {
                    stopPEPack = (bool) userData["bl"];
                }

                if (userData.hasOwnProperty("bo"))
                {
                    inActiveOffers = userData["bo"];
                }

                if (userData.hasOwnProperty("me"))
                {
                    maxEnergy = int.Parse(userData["me"].ToString());
                }

                // Reads e a second time through the dash-stripping and decryption path; energy
                // keeps this later value, and OnChanged fires for both assignments.
                if (userData.hasOwnProperty("e"))
                {
                    var tmp = userData["e"].ToString().Replace("-", string.Empty);
                    energy = tmp.All(char.IsDigit)
                        ? int.Parse(tmp)
                        : int.Parse(SecureData.DecryptRijndael(tmp, "needToOverrideSalt"));
                }
                if (userData.hasOwnProperty("h"))
                {
                    uint parsedHero;
                    if (uint.TryParse(userData["h"].ToString(), out parsedHero))
                        hero = parsedHero;
                }

                if (userData.hasOwnProperty("t"))
                {
                     tutorialState = userData["t"];
                }

                if (userData.hasOwnProperty("sg"))
                {
                    var arr = userData["sg"].toArray();
                    sendGift = arr.ToList();
                }

                if (userData.hasOwnProperty("ua"))
                {
                    var res = userData["ua"];
                    // Forces ua to the array type in place before converting it to the helper
                    // list.
                    res.SetJsonType(JsonType.Array);
                    unlocksHelpers = userData["ua"].toArray().ToList();
                }

                if (userData.hasOwnProperty("ul"))
                {
                    // A non-array ul becomes an empty array, so unlocks is an empty array rather
                    // than the raw value; the unlock counter is then recomputed and the top
                    // panel's map scroller is rechecked.
                    JsonData tmp = userData["ul"];
                    if (!tmp.IsArray)
                    {
                        tmp = new JsonData();
                        tmp.SetJsonType(JsonType.Array);
                    }
                    unlocks = tmp.toArray();
					MUserParsingHelper.unlockCountSet(unlocks, out _unlock);
					if (TUpPanel.instance)
						TUpPanel.instance.checkMapScroller();
                }

                if (userData.hasOwnProperty("ie"))
                {
                    // ie is an absolute end time; it is turned into remaining seconds and clamped
                    // at 0. For example, ie 1000 with the current time at 900 gives 100, and with
                    // the current time at 1200 gives 0.
                    var tmpTime = (int) userData["ie"] - _time.unixTimeStamp();
                    unlimitedEnergyTime = tmpTime >= 0 ? tmpTime : 0;
                }

                if (userData.hasOwnProperty("rt"))
                {
                    regTime = userData["rt"].toLong();
                }

                if (userData.hasOwnProperty("v"))
                {
                    vipStatusInfo = userData["v"];
                }

                // Second read of h: a parsable value sets hero again, and an unparsable one sets
                // hero to 2, a case the earlier read leaves untouched.
                if (userData.hasOwnProperty("h"))
                {
                    uint hero;
                    if (uint.TryParse(userData["h"].ToString(), out hero))
                    {
                        this.hero = hero;
                    }
                    else
                    {
                        this.hero = 2;
                    }
                }

                if (userData.hasOwnProperty("x"))
                {
                    needShowBDWin = (int) userData["x"];
                }

                if (userData.hasOwnProperty("y"))
                {
                    serverBirthDay = (string) userData["y"];
                }

                // Because && binds tighter than ||, either non-null nn or non-null ni is enough.
                // The flag is only ever set to true here, so a later response without these keys
                // leaves it true.
                if (userData.hasOwnProperty("nn") && userData["nn"] != null ||
                    userData.hasOwnProperty("ni") && userData["ni"] != null)
                {
                    needSendName = true;
                }

                if (userData.hasOwnProperty("tr"))
                {
                    tournamentGameCounter = (int)userData["tr"];
                }
            }

            if (serverObj.hasOwnProperty("l"))
            {
                lotteryModel.setData(serverObj["l"]);
            }

            // The factor is always stored, but the timer starts only for a factor above 1. For
            // example, c 1.5 with at 600 starts a 600-second timer, while c 1 leaves
            // bankFactorTime and the timer as they were.
            if (serverObj.hasOwnProperty("bk"))
            {
                var fieldData = serverObj["bk"];

                bankFactor = float.Parse(fieldData["c"].ToString());
                if (bankFactor > 1)
                {
                    bankFactorTime = Convert.ToInt32(fieldData["at"].ToString());
                }
            }

            if (serverObj.hasOwnProperty("bp"))
            {
                nPayOfferModel.updateData(serverObj["bp"]);
            }
            else
            {
                if ((nPayOfferModel != null) && nPayOfferModel.active())
                {
                    nPayOfferModel.deactivate();
                }
            }

            // The progress object rebuilds the map progress list from m, optionally replaces chest
            // progress and bonus levels, creates the map model and then sets the level from c.
            if (serverObj.hasOwnProperty("p"))
            {
                var tmp = serverObj["p"];
                _mapProgres.Clear();
                _mapProgres.AddRange(tmp["m"].toArray());
                if (tmp.hasOwnProperty("ce") && tmp["ce"] != null)
                {
                    _progressChest = new List<JsonData>(((JsonData) tmp["ce"]).toArray());
                }
                if (tmp.hasOwnProperty("bm"))
                {
                    _bonusLevels = MUserParsingHelper.parseBonusLevels(tmp["bm"]);
                }

                var data = tmp.hasOwnProperty("m")
                    ? tmp["m"]
                    : null;
                map = _mapFactory.Create(data);
                level = (int) tmp["c"];
                // Level is capped at 898 and the cap is copied to currentLevelId. For example, c
                // 900 sets level twice, to 900 and then 898, so observers see two level changes.
                if (level > 898)
                {
                    currentLevelId = level = 898;
                }
                else
                    currentLevelId = level;
                // The post counter is set directly, without a notification.
                _post = (int) tmp["b"];
                if (tmp.hasOwnProperty("ch"))
                {
                    _chiefHelpsState = tmp["ch"].toArray();
                }
            }

            if (serverObj.hasOwnProperty("i"))
            {
                items = new MItems(serverObj["i"], _gameXML);
            }

            if (serverObj.hasOwnProperty("t"))
            {
                initializationTask(serverObj["t"]);
            }

            if (serverObj.hasOwnProperty("g"))
            {
                gifts = serverObj["g"].toArray().ToList();
            }

            if (serverObj.hasOwnProperty("d") && serverObj["d"].hasOwnProperty("a"))
            {
                actions = serverObj["d"]["a"];
            }

            if (serverObj.hasOwnProperty("ur"))
            {
                var tmp = serverObj["ur"].toArray();
                unlocksAskers = tmp.ToList();
            }

            if (serverObj.hasOwnProperty("da"))
            {
                dailyBonusData = serverObj["da"];
            }

            if (serverObj.hasOwnProperty("fe"))
            {
                openFirstOffer = (bool) serverObj["fe"];
            }

            if (serverObj.hasOwnProperty("pa"))
            {
                openForPayers = (bool) serverObj["pa"];
            }

            // Offer data comes from the offers XML wrapper rather than from serverObj, so this
            // section runs on every update, even for responses without offer keys.
            JsonData actionsList = _offersXml.getActiveActionsList();
            
            // Only "1001" is checked, yet "1000" and "1002" are also read, and each update refills
            // the list from empty.
            if (actionsList != null && actionsList.hasOwnProperty("1001"))
            {
                _firstOffer.Clear();
                _firstOffer.Add(actionsList["1000"]);
                _firstOffer.Add(actionsList["1001"]);
                _firstOffer.Add(actionsList["1002"]);
            }

            // Later keys win: when several of 1003, 1005, 1006, 1007 and 1009 are present, the
            // last one in that order is kept. When none is present, secondOffer keeps its earlier
            // value, which is an empty object right after init.
            if (actionsList != null && actionsList.hasOwnProperty("1003"))
                secondOffer = actionsList["1003"];
            if (actionsList != null && actionsList.hasOwnProperty("1005"))
                secondOffer = actionsList["1005"];
            if (actionsList != null && actionsList.hasOwnProperty("1006"))
                secondOffer = actionsList["1006"];
            if (actionsList != null && actionsList.hasOwnProperty("1007"))
                secondOffer = actionsList["1007"];
            if (actionsList != null && actionsList.hasOwnProperty("1009"))
                secondOffer = actionsList["1009"];


            if (actionsList != null)
                updateBeginnerOffer(actionsList);

            if (actionsList != null && actionsList.hasOwnProperty("1010"))
                offerAfterLose = actionsList["1010"];

            // The start-level offer is taken only while the PlayerPrefs entry 1004 is 0 or unset,
            // and taking it clears the static unavailable-after-buying flag.
            if (PlayerPrefs.GetInt("1004") == 0 && actionsList != null && actionsList.hasOwnProperty("1004"))
            {
                startLvlOffer = actionsList["1004"];
                StartLevelsOfferModel.unavailableAfterBuying = false;
            }

            // s gives the active offer id used by checkCurrentFBOffer, and l replaces the offer
            // list.
            if (serverObj.hasOwnProperty("ofl"))
            {
                var tmpObj = serverObj["ofl"];

                if (tmpObj.hasOwnProperty("s"))
                    activeOfferFB = (int) tmpObj["s"];

                if (tmpObj.hasOwnProperty("l"))
                    listOfferFB = new List<JsonData>(tmpObj["l"].toArray());
            }

            if (actionsList != null)
                allOffers = actionsList;


            if (serverObj.hasOwnProperty("sm"))
                showUpdateWin = (bool) serverObj["sm"];

            if (serverObj.hasOwnProperty("pm"))
            {
                energySets = serverObj["pm"];
            }

            // When ap is present, each of rh, sh and rl is read without a presence check.
            if (serverObj.hasOwnProperty("ap"))
            {
                var sometObj = serverObj["ap"];
                friendsWhomISentEnergyRequest = sometObj["rh"].toArray().ToList();
                friendsWhoHaveHelpedMe = sometObj["sh"].toArray().ToList();
                friendsWhoAreAskingForEnergy = sometObj["rl"].toArray().ToList();
            }

            // The remaining asks are derived: for example, mai 5 with ai 2 leaves 3.
            if (serverObj.hasOwnProperty("a"))
            {
                var sometObj = serverObj["a"];
                friendsWhomISentPremiumRequest = sometObj["c"].toArray().ToList();
                friendsWhoHaveHelpedMePremium = sometObj["b"].toArray().ToList();
                friendsWhoAreAskingForPremium = sometObj["a"].toArray().ToList();
                premiumRequestCount = (int) sometObj["d"];
                maxAskPremiumItems = (int) sometObj["mai"];
                currentAskPremiumItems = (int) sometObj["ai"];
                haveAsksPremiumItems = maxAskPremiumItems - currentAskPremiumItems;
            }

            if (serverObj.hasOwnProperty("m"))
            {
                var tmpArr = serverObj["m"].toArray();
                notifyMessages = tmpArr.ToList();
            }

            if (serverObj.hasOwnProperty("vq"))
            {
                viralQuestInfo = serverObj["vq"];
                checkMembership();
            }

            // Keeps only actions whose time is still later than the game's server time and drops
            // actions without a time. An array or empty aa yields an empty object. For example,
            // time 1200 with serverTime 1000 keeps the action, while time 1000 drops it.
            if (serverObj.hasOwnProperty("aa"))
            {
                var activeActionsLst = serverObj["aa"];
                var tmpNew = new JsonData();
                tmpNew.SetJsonType(JsonType.Object);
                if (!activeActionsLst.IsArray && !string.IsNullOrEmpty(activeActionsLst.ToString()))
                {
                    var keys = ((IDictionary) activeActionsLst).Keys;

                    foreach (string key in keys)
                    {
                        var action = activeActionsLst[key];

                        if (action.hasOwnProperty("time"))
                        {
                            var tmpSaleTime = (int) action["time"] - Game.instance.serverTime;

                            if (tmpSaleTime > 0)
                            {
                                tmpNew[key] = action;
                            }
                        }
                    }
                }
                activeActionsList = tmpNew;

                // Key 1010 is read from the unfiltered source, so offerAfterLoseActive is set even
                // when its time has already passed.
                if (activeActionsLst.IsObject && activeActionsLst.hasOwnProperty("1010"))
                {
                    offerAfterLoseActive = activeActionsLst["1010"];
                }
            }

            if (serverObj.hasOwnProperty("su"))
            {
                secondsToUpdate = (int) serverObj["su"];
            }

            if (serverObj.hasOwnProperty("to"))
            {
                appPlayersTourney = serverObj["to"].toArray();
            }

            if (serverObj.hasOwnProperty("uto"))
            {
                appUserTourney = serverObj["uto"];
            }

            // Runs on every update: the next benefit's bn is used when it is non-empty, otherwise
            // an empty JsonData. The whole response then goes to the fake-opening and quiz parsers
            // before the final USER_UPDATE notice.
            JsonData tmpOfferBuyAgain = _specialOffersXml.getNextBenefitData();
            offerBuyAgain = (tmpOfferBuyAgain["bn"].Count>0?tmpOfferBuyAgain["bn"]:(new JsonData()));
            _fakeOpeningItemUtil.parse(serverObj);
            _interactWithQuiz.parseServerData(serverObj);
            WindowModelHelper.safeCall(OnChanged, USER_UPDATE, null, null);
        }

        /// <summary>
        /// Serializes the progress object to JSON text and parses it back, so it goes through the
        /// same key-by-key path as a server response.
        /// </summary>
        public void update(Progress progress)
        {
            var str = Json.ToJson(progress, false, false);
            var tmp = Json.ToObject(str);
            update(tmp);
        }
		
        /// <summary>
        /// Acts only on flashVarsUpdated while the reward flag is set. It takes the first reward
        /// node under device/firstLogin/rewards, adds its count locally, reports the same amount to
        /// the local server and then clears the flag so the grant happens once. An id outside the
        /// four handled cases grants nothing but still clears the flag.
        /// </summary>
        private void onFlashVarsUpdateHandler(string type, object arg2, object arg3)
        {
            if (type != "flashVarsUpdated")
                return;

            if (!isFbRewardCanBeReceived)
                return;

            var array = Game.instance.gameXML["device"]["firstLogin"]["rewards"].getChildrenOfType("reward");
            var rewardNode = array[0];

            string rewardId = rewardNode.attrAsString("id");
            switch (rewardId)
            {
                case field_money:
                    money += rewardNode.attrAsInt("count", false);
                    /** send to server */
                    LocalServer.instance.user.addMoney(rewardNode.attrAsInt("count", false));
                    break;
                case FIELD_GOLD:
                    gold += rewardNode.attrAsInt("count", false);
                    /** send to server */
                    LocalServer.instance.user.addGold(rewardNode.attrAsInt("count", false));
                    break;
                case "900":
                    starKeys += rewardNode.attrAsInt("count", false);
                    /** send to server */
                    LocalServer.instance.user.addKeys(rewardNode.attrAsInt("count", false));
                    break;
                case "999":
                    energy += rewardNode.attrAsInt("count", false);
                    /** send to server */
                    LocalServer.instance.user.addEnergy(rewardNode.attrAsInt("count", false));
                    break;
            }

            isFbRewardCanBeReceived = false;
        }


        private void checkMembership()
        {
        }

        /// <summary>
        /// Key 1008 sets the beginner kit and its win level. The presence of 1015 sets both the
        /// 1015 and 1016 offers and reads ls from the 1016 entry. An absent key nulls the related
        /// offers but leaves the static levelWin values as they were.
        /// </summary>
        public void updateBeginnerOffer(JsonData objOf)
        {
            if (objOf.hasOwnProperty("1008"))
            {
                beginnersKitOffer = objOf["1008"];
                if (beginnersKitOffer.hasOwnProperty("ls"))
                {
                    OfferBeginnersKitModel.levelWin = (int) beginnersKitOffer["ls"]; 
                }
            }
            else
            {
                beginnersKitOffer = null;
            }
            if (objOf.hasOwnProperty("1015"))
            {
                goodBeginnerSetOffer = objOf["1015"];
                superBeginnerSetOffer = objOf["1016"];
                if (superBeginnerSetOffer.hasOwnProperty("ls"))
                {
                    OfferBeginnerSuperModel.levelWin = (int) superBeginnerSetOffer["ls"];
                }
            }
            else
            {
                goodBeginnerSetOffer = null;
                superBeginnerSetOffer = null;
            }
        }

        /// <summary>
        /// Null data is ignored; otherwise tasks are reparsed and updateTask without progress
        /// recomputes the completed list.
        /// </summary>
        private void initializationTask(JsonData data)
        {
            if (data == null)
                return;
            _currentTasksData = data;
            _tasks = MUserParsingHelper.parseTasks(_currentTasksData, _gameXML);
            updateTask();
        }

        /// <summary>
        /// Returns s from the first entry whose i matches characterID. Otherwise it returns 1 when
        /// the player's level is past levelID and 2 when it isn't; for example, level 10 gives 1
        /// for levelID 5 and 2 for levelID 10.
        /// </summary>
        public int getChiefHelpState(int characterID, int levelID)
        {
            if (_chiefHelpsState != null)
            {
                foreach (var item in _chiefHelpsState)
                {
                    if ((int)item["i"] == characterID)
                    {
                        return (int)item["s"];
                    }
                }
            }
            return (level > levelID) ? 1 : 2;
        }

        /// <summary>
        /// Without progress, it only recomputes the completed tasks and returns the serialized
        /// empty dictionary. With progress for level m, it adds the gains to that level's tasks and
        /// returns their c and s values keyed by task id under the level id. For example, 50 money
        /// on a money task at 100 leaves it at 150.
        /// </summary>
        public string updateTask(Progress progress = null)
        {
            //{"level":{"taskID":progress}}
            var result = new Dictionary<string, object>();

            if (progress != null)
            {
                int levelID = progress.m;
                var levelTasks = new Dictionary<string, object>();
                result[levelID.ToString()] = levelTasks;
                int useTask = 0;

                for (int i = 0; i < _tasks.Count; i++)
                {
                    var task = _tasks[i];

                    if (task.mapId == levelID)
                    {
                        // Only the first three unrewarded tasks of the level, in list order, gain
                        // progress; any later task of that level is still written to the result
                        // with its unchanged value.
                        if (useTask < ACTIVE_TASK_COUNT && !task.isReceivedReward)
                        {
                            switch (task.needType)
                            {
                                case "money":
                                    task.progress += progress.g;
                                    break;
                                case "mans":
                                    task.progress += progress.c;
                                    break;
                                case "tips":
                                    task.progress += progress.t;
                                    break;
                                default:
                                    // Other need types are looked up in the collected item counts,
                                    // and a type that was not collected adds nothing.
                                    if (progress.i.ContainsKey(task.needType))
                                        task.progress += progress.i[task.needType];
                                    break;
                            }
                            useTask++;
                        }

                        levelTasks[task.id.ToString()] = new Dictionary<string, object>
                        {
                            {"c", task.progress},                    // 'c' - текущее значение прогресса задания
                            {"s", task.isReceivedReward ? 1 : 0}     // 's' - получена ли награда (0-нет, 1-да)
                        };
                    }
                }
            }
            // Counted across all levels as complete but not yet rewarded; the count drives the
            // task button.
            var tmp = new List<Task>();
            for (int i = 0; i < _tasks.Count; i++)
            {
                var task = _tasks[i];
                if (!task.isReceivedReward && task.complete)
                {
                    tmp.Add(task);
                }
            }
            completeTask = tmp;
            _game.updateTaskButton(tmp.Count);
            var res = Json.ToJson(result, false, false); // Преобразования словоря в строку JSON
            return res;
        }

        /// <summary>
        /// Обновление информации об уровне. Если пользователь проходил данный уровень до этого, то обновит либо только звёзды, либо только данные, если пройденный уровень новый
        /// </summary>
        /// <param name="location"></param>
        /// <param name="currentLevelGold"></param>
        /// <param name="currentLevelStars"></param>
        public void updateLevel(MLocation location, int currentLevelGold, int currentLevelStars)
        {
            // Stars above zero on the player's current level advance it before the new-entry check
            // below, which compares the location against the progress length.
            if (location.code == level && currentLevelStars > 0)
            {
                level++;
                _interactWithQuiz.checkState();
            }

            // A location index equal to the progress length is a first clear: it is appended, and
            // all its stars go to the chests. Otherwise only improvements are stored and the
            // chests get the star difference; for example, a stored 1 and a new 3 send 2.
            if (location.code == _mapProgres.Count)
            {
                openNextLevel(currentLevelGold, currentLevelStars);

                _chests.updateChests(Game.instance.user.currentLevelId, currentLevelStars);
            }
            else
            {
                if ((int)_mapProgres[location.code]["s"] < currentLevelStars)
                {
                    int tmp = currentLevelStars - (int)_mapProgres[location.code]["s"];
                    _chests.updateChests(Game.instance.user.currentLevelId, tmp);
                    _mapProgres[location.code]["s"] = currentLevelStars;
                    map.update(_mapProgres);
                }

                if ((int)_mapProgres[location.code]["g"] < currentLevelGold)
                {
                    _mapProgres[location.code]["g"] = currentLevelGold;
                    map.update(_mapProgres);
                }
            }
            // Chest progress is then reloaded from stored local data through the global user
            // instance.
            Game.instance.user.updateChestProgress();
        }

        /// <summary>
        /// Добавляет или обновляет количество заработанного золота на последнем пройденном уровне
        /// </summary>
        /// <param name="levelGold">Количество золота, которое нужно добавить к уже имеющемуся</param>
        /// <param name="levelStars">Количество звезд, которое нужно добавить к уже имеющемуся</param>
        public void openNextLevel(int levelGold = -1, int levelStars = -1)
        {
            var data = new JsonData();
            data.SetJsonType(JsonType.Object);
            data["g"] = new JsonData(levelGold < 0 ? 0 : levelGold);
            data["s"] = new JsonData(levelStars < 0 ? 0 : levelStars);
            _mapProgres.Add(data);
            if (levelGold < 0)
            {
                level++;
            }

            map.update(_mapProgres);
        }

        /// <summary>
        /// Keeps the best gold and stars separately, and expects an entry for location.code to
        /// exist, such as one created by openBonusLevel.
        /// </summary>
        public void updateBonusLevel(MLocation location, int currentLevelGold, int currentLevelStars)
        {
            if ((int)_bonusLevels[location.code]["g"] < currentLevelGold)
            {
                _bonusLevels[location.code]["g"] = currentLevelGold;
            }

            if ((int)_bonusLevels[location.code]["s"] < currentLevelStars)
            {
                _bonusLevels[location.code]["s"] = currentLevelStars;
            }
        }

        /// <summary>
        /// List.Find returns null when no task has the id.
        /// </summary>
        public Task getTask(int taskId)
        {
            return _tasks.Find(delegate(Task x)
            {
                return x.id == taskId;
            });
        }

        /// <summary>
        /// Returns null for a bonus level that has no stored entry.
        /// </summary>
        public JsonData getBonusLevelData(int id)
        {
            JsonData result;
            if (_bonusLevels.TryGetValue(id, out result))
                return result;
            return null;
        }

        /// <summary>
        /// Reloads the XML-derived values: the energy add time from the maps energyTime attribute,
        /// the location count, the posts and unlocks XML and the chests, then reparses the last
        /// tasks data. It relies on init having resolved _posts and _unlocksAll.
        /// </summary>
        public override void changeLanguage()
        {
            base.changeLanguage();
            energyAddTime = _gameXML["maps"].attrAsInt(field_energyTime, false);

            _maxLevelCount = _gameXML["locations"].ChildNodes.Count;

            _posts.xml = _gameXML["posts"];
            _unlocksAll.xml = _gameXML[field_unlocks];

            if (_chests != null)
                _chests.init(_gameXML["chests"], this);

            initializationTask(_currentTasksData);
        }

        /// <summary>
        /// Уровень после открытого поста, после закрытия окна поста
        /// </summary>
        public int postBlockLevel
        {
            // Reads the level of the post at index _post + 1, or int.MaxValue past the last post,
            // which keeps maxOpenLevelId unaffected. For example, with 5 posts, _post 3 reads post
            // 4 and _post 4 gives int.MaxValue.
            get
            {
                if (_post + 1 < _posts.xmlPostCount)
                    return _posts.getPostXml(_post + 1).attrAsInt(field_level, false);
                return int.MaxValue;
            }
        }

        public int unlockBlockLevel
        {
            // Same scheme over unlocks; with _unlock at its initial -1, the unlock at index 0 is
            // read.
            get
            {
                if (_unlock + 1 < _unlocksAll.xmlUnlocksCount)
                    return _unlocksAll.getUnlockXml(_unlock + 1).attrAsInt(field_level, false);
                return int.MaxValue;
            }
        }

        /// <summary>
        /// Recomputes the unlock counter from the given array without any notification.
        /// </summary>
        public void unlockCountSet(JsonData[] value)
        {
            MUserParsingHelper.unlockCountSet(value, out _unlock);
        }

        /// <summary>
        /// Creates or overwrites the entry with zero gold and stars and returns the same object
        /// that is stored, so changes to it show up in _bonusLevels.
        /// </summary>
        public JsonData openBonusLevel(int id)
        {
            var data = new JsonData();
            data.SetJsonType(JsonType.Object);
            data["g"] = 0;
            data["s"] = 0;
            // The expiry is the server time plus the bonus level's own activedTime. For example,
            // 5000 plus 3600 gives 8600.
            data["t"] = Game.instance.serverTime + Game.instance.getLocation(id.ToString(), true).attrAsInt("activedTime");
            _bonusLevels[id] = data;
            return data;
        }

        public int countMessages
        {
            get
            {
                // Sum of eight message lists, all of which must be non-null, capped at 100; for
                // example, 60 gifts and 50 notifications give 100.
                int res = gifts.Count + unlocksAskers.Count + unlocksHelpers.Count
                          + friendsWhoAreAskingForEnergy.Count + friendsWhoHaveHelpedMe.Count +
                          friendsWhoAreAskingForPremium.Count + friendsWhoHaveHelpedMePremium.Count +
                          notifyMessages.Count;
                return res > 100 ? 100 : res;
            }
        }

        public const string field_openUnlock = "openUnlock";

        /// <summary>
        /// Advances the unlock counter and notifies under openUnlock. It then removes each helper
        /// message from local storage and claims it, clears the helper list and finally raises the
        /// message-count notice.
        /// </summary>
        public void openUnlock()
        {
            _unlock++;
            WindowModelHelper.safeCall(OnChanged, field_openUnlock, true, true);
            for (int i = 0; i < unlocksHelpers.Count; i++)
            {
                updateLocalData((string) unlocksHelpers[i]);
            }

            unlocksHelpers.Clear();
            updateMessages();
        }

        /// <summary>
        /// Rewrites the stored u.ua list without messageId when the id is present. The unlock take
        /// request, with the id parsed as a long, is sent in every case.
        /// </summary>
        public void updateLocalData(string messageId)
        {
            var tmp = (JsonData) LocalDataManager.getDataByKey("u", "ua");
            tmp.SetJsonType(JsonType.Array);
            var list = tmp.toArray().ToList();
            if (list.Count > 0)
            {
                if (list.Contains(messageId))
                {
                    list.Remove(messageId);
                    var data = new Dictionary<string, object>();
                    var arr = new JsonData();
                    arr.SetJsonType(JsonType.Array);
                    for (int i = 0; i < list.Count; i++)
                    {
                        arr.Add(list[i]);
                    }
                    data.Add("ua", arr);
                    LocalDataManager.asyncDataUpdate("u", "ua", data);
                }
            }
            var unlok = new SUnlockLocation();
            unlok.take(long.Parse(messageId));
        }

        /// <summary>
        /// Advances the post counter, points the zone controller at the current level and asks the
        /// game to refresh the map locations.
        /// </summary>
        public void openPost()
        {
            _post++;
            ZonesController.goToLevel = level;
            Game.instance.updateMapsLocations(true);
        }

        /// <summary>
        /// Collects friends with a positive score on levelID, orders them by the level field
        /// descending and keeps three. If the player also has a score, the third friend is dropped
        /// and the player is appended. Any app friend then adds one random entry with score 0; for
        /// example, five scoring friends plus a scoring player give two friends, the player and one
        /// random friend.
        /// </summary>
        public List<FriendListData> getFriendsDataForChallenge(string levelID)
        {
            var res = new List<FriendListData>();
            if (appFriends != null && appFriends.Count > 0)
            {
                foreach (BaseUser user in appFriends)
                {
                    if (user.getLocationScore(levelID, false) > 0)
                    {
                        res.Add(toFriendListData(user, levelID));
                    }
                }
            }

            res = res.OrderByDescending(x => x.level).ToList();
            if (res.Count > 3) res.RemoveRange(3, (res.Count - 3));

            if (getLocationScore(levelID, false) > 0)
            {
                if (res.Count > 2)
                {
                    res.RemoveRange(2, 1);
                }

                var playerFriendListData = new FriendListData();
                // The player's entry uses level + 1 and reads its score through the global user
                // instance.
                playerFriendListData.level = level + 1;
                playerFriendListData.iconUrl = bigImageUrl;
                playerFriendListData.score = Game.instance.user.getLocationScore(levelID, false);
                playerFriendListData.gender = gender.ToString();
                res.Add(playerFriendListData);
            }

            if ((Game.instance.user.appFriends != null) && (Game.instance.user.appFriends.Count > 0))
            {
                var appfriencsStringCopy = appFriends.ToList();
                // Random.Range with int bounds excludes the upper bound, so the index runs from 0
                // to Count - 1; the pick may repeat a friend already listed.
                res.Add(toFriendListData(appfriencsStringCopy[UnityEngine.Random.Range(0, appfriencsStringCopy.Count)], levelID, true));
            }
            return res;
        }

        /// <summary>
        /// The challenge entry gets score 0, and level is never set here, so it keeps its default.
        /// </summary>
        private FriendListData toFriendListData(BaseUser userData, string levelID, bool forChallenge = false)
        {
            return new FriendListData
            {
                iconUrl = userData.bigImageUrl,
                gender = userData.gender,
                name = userData.firstname + " " + userData.lastname,
                id = userData.uid,
                score = (!forChallenge ? userData.getLocationScore(levelID, false) : 0)
            };
        }
    }
}
