/*
 * Runs the game's whole session from start-up to each level and back. The constructor pulls its
 * services from the DI container, sets static references on helper types and subscribes to login,
 * progress-sync and HTTP error events. start() launches a per-frame timer coroutine and the
 * gameProcess coroutine. gameProcess loads the intro scene, refreshes data files, sends logs and
 * authorizes with the server. It then loops forever, taking command objects one at a time from a
 * first-in, first-out list and running the coroutine that matches each one's type: menu, level
 * popup, kitchen, shop, win, lose, lottery or message box. Those coroutines and public methods
 * such as startGame and startShop add further commands, so every screen change is a queued object
 * handled in order.
 */
using Engine;
using Engine.DataUpdater;
using Engine.Localization;
using Engine.Net;
using Engine.Time;
using kitchenLib;
using LogSupport;
using mapLib;
using Models;
using Payments;
using Purchases;
using Server;
using shop;
using Social;
using sound;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using tutorialLib;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xmls;
using analytics;
using itemsLib;
using Kitchen;
using PopupManagers;
using ui;
using utils;
using Zenject;
using UnityEngine;
using LitJson;
using buy;

namespace app
{
    /// <summary>
    /// Игровой контекст.
    /// </summary>
    public class Game : IGame, ITickable
    {
        /// <summary>
        /// Флеш для события обновления друзей.
        /// </summary>
        public const string field_friendsProgressUpdate = "friendsProgressUpdate";

        /// <summary>
        /// Флешки в обновленны.
        /// </summary>
        public const string field_flashVarsUpdated = "flashVarsUpdated";

        /// <summary>
        /// событие окончания уровня.
        /// </summary>
        public const string field_levelEnd = "onLevelEnd";

        /// <summary>
        /// Событие обновления локаций карты.
        /// </summary>
        public const string field_updateMapsLocations = "updateMapsLocations";

        public JsonData[] dataRemarketing;

        /// <summary>
        /// Сервис смены окна.
        /// </summary>
        private readonly ISceneManager _sceneManager;

        /// <summary>
        /// Сервис синхронизации прогресса.
        /// </summary>
        private readonly ISyncProgressManager _syncProgressManager;

        /// <summary>
        /// Сервис проверки соединения.
        /// </summary>
        private ICheckConnectionHelper _checkConnectionHelper;

        /// <summary>
        /// Сервис просчета эвентов.
        /// </summary>
        private readonly IGameEventsManager _gEventsManager;
        /// <summary>
        /// ссылка на контейнер
        /// </summary>
        private readonly DiContainer _container;
        /// <summary>
        /// Точка входа в корутины.
        /// </summary>
        private readonly ICoroutineHost _coroutineHost;

        /// <summary>
        /// Ссылка на UI менеджер.
        /// </summary>
        private readonly IUIManager _uiManager;

        /// <summary>
        /// Интерфейс логирования.
        /// </summary>
        private readonly ILog _log;

        /// <summary>
        /// Интерфейс социальной сети.
        /// </summary>
        private readonly Social.ISocialNetwork _socialNetwork;

        /// <summary>
        /// Сервис для отправки запросов на наш сервер.
        /// </summary>
        private readonly IHTTPService _httpService;

        /// <summary>
        /// Фасад для запросов на наш сервер.
        /// </summary>
        private readonly Net.IServerFacade _serverFacade;

        /// <summary>
        /// Специальный класс, который содержит все флешки (флет вары).
        /// </summary>
        private readonly FlashVars _flashVars;

        /// <summary>
        /// Обертка для таймера.
        /// </summary>
        private readonly ITime _time;

        /// <summary>
        /// XML-представление game.xml.
        /// </summary>
        private readonly GameXmlWrapper _gameXML;

        /// <summary>
        /// XML-представление offers.xml.
        /// </summary>
        private readonly OffersXmlWrapper _offersXML;

        /// <summary>
        /// XML-представление actions.xml.
        /// </summary>
        private readonly ActionsXmlWrapper _actionsXML;

        /// <summary>
        /// XML-представление tour.xml.
        /// </summary>
        private readonly TournamentXmlWrapper _tourXML;

        /// <summary>
        /// XML-представление spOffer.xml.
        /// </summary>
        private readonly SpecialOffersWrapper _specialOffersXML;

        /// <summary>
        /// XML-представление banners.xml.
        /// </summary>
        private readonly BannersXmlWrapper _bannersXML;

        /// <summary>
        /// XML-представление payment.xml.
        /// </summary>
        private readonly PaymentsXmlWrapper _paymentsXML;

        /// <summary>
        /// XML-представление langs.xml.
        /// </summary>
        private readonly LangsXmlWrapper _langsXML;

        /// <summary>
        /// Социальный менеджер.
        /// </summary>
        private readonly Social.ISocialManager _sManager;

        /// <summary>
        /// Сервис отображения различных попапов.
        /// </summary>
        private readonly IShowPopupManager _popupManager;

        /// <summary>
        /// Сервис звука.
        /// </summary>
        private readonly TSounds _tSounds;

        /// <summary>
        /// Сервис разблокировок.
        /// </summary>
        private readonly IUnlocksAll _unlocksAll;

        /// <summary>
        /// Сервис покупок.
        /// </summary>
        private readonly IPurchasesManager _purchasesManager;

        /// <summary>
        /// Сервис управлением туторила.
        /// </summary>
        private readonly TutorialManager _tutorialManager;

        /// <summary>
        /// Сервис управлением туторила.
        /// </summary>
        private readonly Tutorial _tutorial;

        /// <summary>
        /// The sound controller.
        /// </summary>
        private readonly sound.SoundController _soundController;

        /// <summary>
        /// Assigned only in authorizationSucceeded, which resolves IMUser and initializes it from
        /// the server reply. Until the first authorize succeeds it is null, so
        /// ShowAdditionalFBPopups, initUser, byePost and the level checks must not run before
        /// authorization.
        /// </summary>
        private IMUser _user;

        /// <summary>
        /// Сервис локализации.
        /// </summary>
        private ILocalization _localization;

        /// <summary>
        /// Set to true in gameProcess only after the first authorizeClient finishes. onLoginHandler
        /// ignores login events until then; gameProcess then calls onLoginHandler once itself if
        /// the network already reports a login.
        /// </summary>
        private bool _isInitializationPassed;

        /// <summary>
        /// Server unix time, in seconds, taken at the moment when the local timer divided by 1000
        /// equaled applicationStartTime. Both are -1 until initializationAdapter or initFormAuth
        /// sets them, and serverTime adds the timer seconds elapsed since then.
        /// </summary>
        private long serverTimeVr = -1;

        /// <summary>
        /// Always written together with serverTimeVr, so the pair describes one moment; writing one
        /// without the other would shift serverTime.
        /// </summary>
        private long applicationStartTime = -1;

        /// <summary>
        /// -1 means no first action has been recorded. firstAction stores a value only while this
        /// field is negative, so the first non-negative value passed in is kept.
        /// </summary>
        private int _firstAction = -1;

        /// <summary>
        /// First-in, first-out queue of command objects of mixed types. addCommand appends,
        /// getCommand removes index 0, and gameProcess dispatches each object by its runtime type.
        /// </summary>
        private List<object> _commands = new List<object>();

        /// <summary>
        /// Set in the constructor to the current Game; byePost and showStartWindowClosed read the
        /// user through it.
        /// </summary>
        public static Game instance;

        public bool playGameAnimations = true;

        /// <summary>
        /// Friends grouped by their level, with the level as a string key; filled by
        /// initFriendsProgress. Nothing here clears it, so repeated calls append to the lists
        /// already present.
        /// </summary>
        public Dictionary<string, List<BaseUser>> friendsMapProgress;

        /// <summary>
        /// Public field behind isOnline; assigning it directly skips the setter that forwards the
        /// mode to the server facade.
        /// </summary>
        public bool _isOnline = false;
        private bool _paused;
        /// <summary>
        /// Set by the purchases manager's init callback; once true, initProducts returns at once.
        /// </summary>
        private bool _productsInitilized;

        /// <summary>
        /// Callback that reports state changes by name through WindowModelHelper.safeCall, for
        /// example "INGAME_START" with a SoundVO, "INGAME_END", "EXIT_TRAINING_MODE" or
        /// field_levelEnd.
        /// </summary>
        public System.Action<string, object, object> OnChanged
        {
            get;
            set;
        }

        /// <summary>
        /// Filled in gameProcess after the first authorization from game.xml items of type "prod",
        /// keyed by their "id" attribute; null before that.
        /// </summary>
        public Dictionary<string, XmlNode> products { get; private set; }

        /// <summary>
        /// XML-представление game.xml.
        /// </summary>
        public GameXmlWrapper gameXML
        {
            get
            {
                return _gameXML;
            }
        }

        /// <summary>
        /// XML-представление offers.xml.
        /// </summary>
        public OffersXmlWrapper offersXML
        {
            get
            {
                return _offersXML;
            }
        }

        /// <summary>
        /// XML-представление actions.xml.
        /// </summary>
        public ActionsXmlWrapper actionsXML
        {
            get
            {
                return _actionsXML;
            }
        }

        /// <summary>
        /// XML-представление tour.xml.
        /// </summary>
        public TournamentXmlWrapper tourXML
        {
            get
            {
                return _tourXML;
            }
        }

        /// <summary>
        /// XML-представление spOffer.xml.
        /// </summary>
        public SpecialOffersWrapper specialOffersXML
        {
            get
            {
                return _specialOffersXML;
            }
        }

        /// <summary>
        /// XML-представление banners.xml.
        /// </summary>
        public BannersXmlWrapper bannersXML
        {
            get
            {
                return _bannersXML;
            }
        }

        /// <summary>
        /// XML-представление langs.xml.
        /// </summary>
        public LangsXmlWrapper langsXML
        {
            get
            {
                return _langsXML;
            }
        }

        /// <summary>
        /// Модель пользователя.
        /// </summary>
        public IMUser user
        {
            get { return _user; }
        }

        /// <summary>
        /// The setter stores the value and also calls setOnlineMode on the server facade, so online
        /// state should be changed through this property.
        /// </summary>
        public bool isOnline
        {
            get
            {
                return _isOnline;
            }
            set
            {
                _isOnline = value;
                _serverFacade.setOnlineMode(_isOnline);
            }
        }

        /// <summary>
        /// Return true if player logged in.
        /// </summary>
        public bool isLoggedIn
        {
            get { return _socialNetwork.isLoggedIn(); }
        }

        /// <summary>
        /// Every assignment is logged as SET_PAUSE with the new value.
        /// </summary>
        public bool paused
        {
            get { return _paused; }
            set
            {
                _paused = value;
                _log.logFormat("SET_PAUSE: {0}", _paused);
            }
        }

        /// <summary>
        /// A failed init leaves the flag false, so the next time the connection checker reports
        /// online, initProducts builds the product list and tries again.
        /// </summary>
        private void onPurchasesManagerInitHandler(bool isSuccess)
        {
            _productsInitilized = isSuccess;
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="container">DI container</param>
        public Game(DiContainer container)
        {
            // The static instance is assigned before any service is resolved below.
            instance = this;
            _container = container;
            friendsMapProgress = new Dictionary<string, List<BaseUser>>();

            // The install time is recorded before anything else reads PlayerPrefs.
            updateInstallTime();

            // A saved progress transfer is restored before the services that read player data are
            // resolved.
            ProgressTransfer pt = _container.Resolve<ProgressTransfer>();
            pt.tryRestoreProgress();

            // The local server is initialized with the container itself. The two services resolved
            // after it are not stored, so here only their construction matters.
            _container.Resolve<ILocalServer>().init(_container);
            _container.Resolve<IResourcesAccruingController>();
            _container.Resolve<notifications.IPushNotificationManager>();

            // These are static events on SocialManager, so the handlers stay attached to this Game
            // instance.
            SocialManager.OnLogin += onLoginHandler;
            SocialManager.OnLoginError += onLoginErrorHandler;
            SocialManager.OnLogout += onLogoutHandler;

            _syncProgressManager = _container.Resolve<ISyncProgressManager>();
            _sManager = _container.Resolve<Social.ISocialManager>();
            _sceneManager = _container.Resolve<ISceneManager>();
            _gEventsManager = _container.Resolve<IGameEventsManager>();
            _coroutineHost = _container.Resolve<ICoroutineHost>();
            _uiManager = _container.Resolve<IUIManager>();
            _log = _container.Resolve<ILog>();
            _socialNetwork = _container.Resolve<Social.ISocialNetwork>();
            _httpService = _container.Resolve<Engine.Net.IHTTPService>();
            _serverFacade = _container.Resolve<Net.IServerFacade>();
            _flashVars = _container.Resolve<FlashVars>();
            _time = _container.Resolve<ITime>();
            _gameXML = _container.Resolve<GameXmlWrapper>();
            _offersXML = _container.Resolve<OffersXmlWrapper>();
            _actionsXML = _container.Resolve<ActionsXmlWrapper>();
            _tourXML = _container.Resolve<TournamentXmlWrapper>();
            _specialOffersXML = _container.Resolve<SpecialOffersWrapper>();
            _bannersXML = _container.Resolve<BannersXmlWrapper>();
            _paymentsXML = _container.Resolve<PaymentsXmlWrapper>();
            _langsXML = _container.Resolve<LangsXmlWrapper>();
            _localization = _container.Resolve<ILocalization>();
            _tSounds = _container.Resolve<TSounds>();
            _unlocksAll = _container.Resolve<IUnlocksAll>();
            _tutorial = _container.Resolve<Tutorial>();
            _soundController = _container.Resolve<sound.SoundController>();

            _popupManager = _container.Resolve<IShowPopupManager>();
            // The popup manager gets the UI manager, game.xml and localization here; its user is
            // supplied later in authorizationSucceeded.
            _popupManager.Init(_uiManager, _gameXML, _localization);

            // The init event exists only on the concrete PurchasesManager, so the next line relies
            // on the container binding IPurchasesManager to that class.
            _purchasesManager = _container.Resolve<IPurchasesManager>();
            (_purchasesManager as PurchasesManager).onInitManager += onPurchasesManagerInitHandler;

            IPurchaseResponsesManager responsesMgr = _container.Resolve<IPurchaseResponsesManager>();

            _tutorialManager = _container.Resolve<TutorialManager>();

            // Progress sync and HTTP errors are reported through these subscriptions; see
            // onProgressUpdate and onHttpServiceError.
            SyncProgressManager.onProgressUpdate += onProgressUpdate;
            SyncProgressManager.onError += onProgressUpdateError;
            _httpService.onError += onHttpServiceError;
            // TItem reaches these services through static fields, so they are set here once before
            // any item is used.
            TItem._gameXML = _gameXML;
            TItem._library = _container.Resolve<ILibrary>();
            TItem._log = _log;
            TItem.tSounds = _tSounds;
            TItem._container = _container;
            TItem._uiManager = _uiManager;

            // OnlineChecker and NestedPrefab likewise read static references set by this
            // constructor.
            OnlineChecker._uiManager = _uiManager;
            NestedPrefab.container = _container;

            // On a first run the tutorial flag defaults to 1, so enableTutorial starts out true.
            if (!PlayerPrefs.HasKey("tutorialStatus"))
            {
                PlayerPrefs.SetInt("tutorialStatus", 1);
            }
        }

        /// <summary>
        /// Stored in PlayerPrefs as 1 or 0. The setter saves the value first and then reads it back
        /// through the getter, restarting the tutorial manager when enabled and stopping it when
        /// disabled.
        /// </summary>
        public bool enableTutorial
        {
            get { return PlayerPrefs.GetInt("tutorialStatus") == 1; }
            set
            {
                PlayerPrefs.SetInt("tutorialStatus", value ? 1 : 0);
                if (enableTutorial)
                {
                    _tutorialManager.restart();
                }
                else
                {
                    _tutorialManager.stop();
                }
            }
        }

        /// <summary>
        /// Writes the current unix time only when the key is absent, so the first launch's time is
        /// kept on all later launches.
        /// </summary>
        private void updateInstallTime()
        {
            if (!PlayerPrefs.HasKey(AppConstants.INSTALL_TIME))
            {
                PlayerPrefs.SetInt(AppConstants.INSTALL_TIME, Utils.unixTime());
            }
        }

        /// <summary>
        /// The install controller sends its data through the already initialized server facade;
        /// gameProcess calls this after the logs are sent.
        /// </summary>
        private void logInstall()
        {
            InstallController ic = _container.Resolve<InstallController>();
            ic.tryToSendData(_serverFacade);
        }

        /// <summary>
        /// productID is the name of the attribute to read, such as "purchase_id". An empty or
        /// missing attribute gives null. Otherwise the same id is copied into the Play Market, App
        /// Store and Unity ids. A purchase_type of "c", "nc" or "s" selects Consumable,
        /// NonConsumable or Subscription, and a missing type means Consumable. For example,
        /// purchase_id="gold_1" with purchase_type="nc" yields a NonConsumable product with id
        /// gold_1 in all three store fields. Any other type code leaves the type at ProductID's own
        /// default.
        /// </summary>
        private ProductID GetProduct(string productID, XmlNode prodNode) {
            if (!string.IsNullOrEmpty(XmlDataAdapter.attrAsString(prodNode, productID))) {
                ProductID product = new ProductID();
                product.playMarketID = product.appStoreID = product.unityID = XmlDataAdapter.attrAsString(prodNode, productID);
                if (!string.IsNullOrEmpty(XmlDataAdapter.attrAsString(prodNode, "purchase_type"))) {
                    switch (XmlDataAdapter.attrAsString(prodNode, "purchase_type")) {
                        case "c": product.type = ProductType.Consumable; break;
                        case "nc": product.type = ProductType.NonConsumable; break;
                        case "s": product.type = ProductType.Subscription; break;
                    }
                } else {
                    product.type = ProductType.Consumable;
                }

                return product;
            }

            return null;
        }

        /// <summary>
        /// Returns early once the products are initialized or when payment.xml has no payment list.
        /// The connection checker calls this each time the connection comes online, so a failed
        /// store init gets retried.
        /// </summary>
        private void initProducts()
        {
            if (_productsInitilized || _paymentsXML == null || _paymentsXML.getPayments() == null)
                return;

            List<XmlNode> payments = _paymentsXML.getPayments();
            List<ProductID> productsIDs = new List<ProductID>();
            ProductID product = null;

            // Each payment node can add up to two products, one from purchase_id and one from
            // old_purchase_id, so a node with both attributes yields two entries.
            foreach (XmlNode prNode in payments)
            {
                product = GetProduct("purchase_id", prNode);
                if (product != null)
                    productsIDs.Add(product);

                product = GetProduct("old_purchase_id", prNode);
                if (product != null)
                    productsIDs.Add(product);
            }

            // The store is initialized only when at least one id was found. It receives the user
            // id, the product array and the REQUEST_URL flash var with "/mo/vp" appended.
            if (productsIDs.Count > 0)
            {
                UnityEngine.Debug.Log("Try init products... ");

                _purchasesManager.init(
                    _flashVars.getVar(FlashVars.USER_ID).ToString(),
                    productsIDs.ToArray(), _flashVars.getVar(FlashVars.REQUEST_URL).ToString() + "/mo/vp");
            }
        }

        private void onLogoutHandler()
        {
            _log.log("[ Game :: onLogoutHandler ]");
            ShowLogOutFBPopup();
        }

        /// <summary>
        /// Does nothing until the first authorization has passed. Then it compares USER_ID with
        /// OWNER_ID: if they differ, the profile is switched; if they match, the flash vars are
        /// fetched again and the Facebook popups may be shown.
        /// </summary>
        private void onLoginHandler()
        {
            if (!_isInitializationPassed)
            {
                return;
            }

            _log.log("[ Game ::onLoginHandler ]");
            string userId = _flashVars.getVar(FlashVars.USER_ID).ToString();
            string ownerId = _flashVars.getVar(FlashVars.OWNER_ID).ToString();

            if (userId != ownerId)
            {
                // change PROFILE!
                _coroutineHost.StopAllCoroutines();
                LocalDataManager.reset();
                _flashVars.reset();
                _flashVars.setVar(FlashVars.USER_ID, userId);
                TMapNavigator mn = _container.Resolve<TMapNavigator>();
                mn.reset();
                _uiManager.closeAll();
                _sceneManager.loadScene("app", LoadSceneMode.Single);
            }
            else
            {
                // The flash-var fetch runs only once the online check succeeds; its reply goes to
                // onGetFlashVarsComplete, which may stop at the update-client prompt.
                OnlineChecker.checkOnline(() =>
                {
                    _serverFacade.flashvarsGet(onGetFlashVarsComplete, onGetFlashVarsError, _flashVars.getVar(FlashVars.USER_ID).ToString(),
                        LocalDataManager.getOneTimeOffersIds());
                }, false);

                // With AutoFBLogin true, which is its initial value, the extra Facebook popups are
                // not shown after a same-user login.
                if (AutoFBLogin)
                {
                    return;
                }

                ShowAdditionalFBPopups();
            }
        }

        /// <summary>
        /// The connect/disconnect window gets false here and true in ShowAdditionalFBPopups, so the
        /// same window covers both outcomes.
        /// </summary>
        private void onLoginErrorHandler()
        {
            _uiManager.showWindow(typeof(TFBConnectDiscconectWindow)).setData(false);
        }

        private void ShowLogOutFBPopup()
        {
            _uiManager.showWindow(typeof(TFBLogOutWindow));
        }

        /// <summary>
        /// Reads _user, so it needs a completed authorization. A user who can still receive the
        /// Facebook reward sees the first-connect window; any other user sees the
        /// connect/disconnect window with true.
        /// </summary>
        public void ShowAdditionalFBPopups()
        {
            if (_user.isFbRewardCanBeReceived)
            {
                _uiManager.showWindow(typeof(TFirstFBConnectWindow));
            }
            else
            {
                _uiManager.showWindow(typeof(TFBConnectDiscconectWindow)).setData(true);
            }
        }

        /// <summary>
        /// Read by onLoginHandler to decide whether a same-user login skips ShowAdditionalFBPopups.
        /// </summary>
        public bool AutoFBLogin = true;

        /// <summary>
        /// Null post data logs an error and reports false. Otherwise the user's star keys are
        /// compared with the post price. If there are enough, an analytics purchase event is sent
        /// and the server is asked to open the post, and the keys are deducted only in the success
        /// callback. Example: 10 keys and a price of 4 give 6 keys and openPost after the server
        /// confirms. A server error reports false and keeps all 10 keys. With 3 keys the callback
        /// gets false at once and no request is made.
        /// </summary>
        public void byePost(Post postData, System.Action<bool> onResultCallback)
        {
            if (postData == null)
            {
                _log.logError("byePost error!");
                onResultCallback(false);
                return;
            }
            // instance is this same Game, so instance.user is the same object as _user.
            if (instance.user.starKeys >= postData.GetPrice())
            {
                Dictionary<string, int> customParams = new Dictionary<string, int>
                {
                    ["keys"] = postData.GetPrice()
                };
                // The analytics event is sent before the server call, so it is recorded even if
                // postOpen later fails.
                var devToDevController = DevToDevController.instance;
                devToDevController.inAppPurchase("idBlockpost_" + postData.Id, "posts", 1, customParams);

                _serverFacade.postOpen((obj) =>
                {
                    _user.starKeys -= postData.GetPrice();
                    ((MUser)_user).openPost();
                    onResultCallback(true);
                }, (e) =>
                {
                    onResultCallback(false);
                }, postData.Id);
            }
            else
            {
                onResultCallback(false);
                _log.log("Не хватает ключей!");
            }
        }

        /// <summary>
        /// Must run before gameProcess, which reads _checkConnectionHelper for the immediate
        /// connection status. Each change event carries the new status as a boxed bool in its third
        /// argument; it is written through isOnline so the server facade follows, and becoming
        /// online retries the product init.
        /// </summary>
        private void initConnectionChecker()
        {
            _checkConnectionHelper = _container.Resolve<ICheckConnectionHelper>();
            _checkConnectionHelper.OnChanged += (string t, object a, object s) =>
                                                    {
                                                        isOnline = (bool)s;
                                                        if (isOnline)
                                                        {
                                                            initProducts();
                                                        }
                                                    };
            _checkConnectionHelper.init();
        }

        /// <summary>
        /// Запуск игротеки.
        /// </summary>
        public void start()
        {
            // The connection checker is set up first because gameProcess depends on it.
            initConnectionChecker();

            // Timers update every frame from now on, including during the intro loading.
            _coroutineHost.StartCoroutine(updateTimers());

            _coroutineHost.StartCoroutine(gameProcess());
            _sManager.init();

            // Every window shown plays POPUP_DOWN and every window closed plays POPUP_UP.
            _uiManager.onShowWindow += window => { _tSounds.PlaySound(SoundConstants.POPUP_DOWN); };

            _uiManager.onCloseWindow += window => { _tSounds.PlaySound(SoundConstants.POPUP_UP); };
        }

        private void onGetFlashVarsError(string obj)
        {
            _log.logWarning("onGetFlashVarsError" + obj);
        }

        /// <summary>
        /// flashVars.update reports whether the view needs refreshing. If the client version is
        /// outdated, the update prompt is shown and nothing else happens. Otherwise the server-time
        /// base is reset from the new vars, and the HTTP service and server facade are initialized
        /// again with the new auth key and session, so later requests use them. Listeners are then
        /// told through field_flashVarsUpdated, with the refresh flag as the first value.
        /// </summary>
        private void onGetFlashVarsComplete(object obj)
        {
            bool needViewUpdate = _flashVars.update((JsonData)obj);

            if (checkForToUpdateClient())
            {
                return;
            }

            initializationAdapter();

            _httpService.init(_flashVars.getVar(FlashVars.AUTH_KEY).ToString(),
                _flashVars.getVar(FlashVars.SESSION).ToString(), 3);
            _serverFacade.initialization(_socialNetwork.getUserId(), _flashVars.getVar(FlashVars.AUTH_KEY).ToString(),
                _flashVars.getVar(FlashVars.REQUEST_URL).ToString(), _flashVars.getVar(FlashVars.URL_FOR_LOGGING).ToString(),
                _flashVars.getVar(FlashVars.SESSION).ToString());

            WindowModelHelper.safeCall(OnChanged, Game.field_flashVarsUpdated, needViewUpdate, (object)null);
        }

        /// <summary>
        /// Only a sync that needs a view refresh does anything. The main menu's current map is
        /// deleted if that window is open, and then viewLiteUpdate authorizes again and rebuilds
        /// the map and user.
        /// </summary>
        private void onProgressUpdate(bool needViewUpadate)
        {
            if (needViewUpadate)
            {
                var window = _uiManager.findWindow(typeof(MainMenuWindow));

                if (window != null)
                {
                    ((IMainMenuView)window.view).deleteCurrentMap();
                }

                viewLiteUpdate();
            }
        }

        private void onProgressUpdateError(string error)
        {
        }

        /// <summary>
        /// The code comes from parseErrorCode. For code 112, an open TViralQuest window is closed.
        /// If the client version is current, a message box built from the ERROR,
        /// MULTISESSION_MESSAGE and MULTISESSION_BUTTON texts is shown, and closing it fetches the
        /// flash vars again once online. Any other code is only logged as an error.
        /// </summary>
        private void onHttpServiceError(string error)
        {
            int error_code = parseErrorCode(error);

            if (error_code == 112)
            {
                _uiManager.findWindow(typeof(TViralQuest));
                Window wnd = _uiManager.findWindow(typeof(TViralQuest));

                if (wnd != null)
                {
                    _uiManager.closeWindow(wnd);
                }

                if (VersionComparer.isCurrentVersionActual(_flashVars.getVar(FlashVars.ACTIVE_CLIENT_VERSION).ToString(),
                    Application.version))
                {
                    _uiManager.showWindow(typeof(TMessageBoxWindow), -1,
                        (wnd1, res) =>
                        {
                            OnlineChecker.checkOnline(() =>
                            {
                                _serverFacade.flashvarsGet(onGetFlashVarsComplete, onGetFlashVarsError, _flashVars.getVar(FlashVars.USER_ID).ToString(),
                                    LocalDataManager.getOneTimeOffersIds());
                            }, false);
                        }).setData(_localization["ERROR"] + ": " + error_code,
                            _localization["MULTISESSION_MESSAGE"],
                            _localization["MULTISESSION_BUTTON"]);
                }
            }
            else
            {
                _log.logErrorFormat("HTTP_SERVICE_ERROR: {0}", error_code);
            }
        }

        /// <summary>
        /// Expects the form "errorCode: N". "errorCode: 112" gives 112; a message without the
        /// prefix keeps "-1" and gives -1; "errorCode: abc" fails to parse and gives -2.
        /// </summary>
        private int parseErrorCode(string errorMsg)
        {
            const string errorPr = "errorCode: ";
            string error = "-1";
            if (errorMsg.StartsWith(errorPr))
            {
                error = errorMsg.Substring(errorPr.Length);
            }
            int code;
            if (!int.TryParse(error, out code))
                code = -2;
            return code;
        }

        /// <summary>
        /// Authorizes again and, after success, sets the map navigator's default page to -1,
        /// re-initializes it and then runs initUser for the refreshed user.
        /// </summary>
        private void viewLiteUpdate()
        {
            _coroutineHost.StartCoroutine(authorizeClient(() =>
            {
                var mapNav = _container.Resolve<TMapNavigator>();
                mapNav.defaultPage = -1;
                mapNav.init();
                initUser();
            }));
        }

        /// <summary>
        /// Updates all timers once per frame for as long as the coroutine host runs it.
        /// </summary>
        private IEnumerator updateTimers()
        {
            ITimersManager timersManager = _container.Resolve<ITimersManager>();
            while (true)
            {
                timersManager.update();
                yield return null;
            }
        }

        /// <summary>
        /// The start-up order matters: localization is loaded before the intro window, the server
        /// facade is set up before data and logs are fetched, and authorization comes before
        /// anything reads the user. After start-up the coroutine becomes the command loop.
        /// </summary>
        private IEnumerator gameProcess()
        {
            _localization.load();

            // Waits frame by frame until the intro scene has loaded, because the intro window is
            // looked up in it.
            AsyncProcess ap = _sceneManager.loadScene("intro", LoadSceneMode.Single);

            while (!ap.isDone)
            {
                yield return null;
            }

            // The intro window's model receives loading progress from updateData, sendLogs and
            // processStartLoadMenu; it is also the model passed with the first menu command.
            Window introWnd = _uiManager.showWindow(typeof(IntroWindow), 0, null);
            _tSounds.stopAllSounds();
            IIntroModel introModel = (IIntroModel)introWnd.model;

            // The first setup uses the flash vars already present; onGetFlashVarsComplete repeats
            // this setup when new vars arrive.
            _httpService.init(_flashVars.getVar(FlashVars.AUTH_KEY).ToString(),
                _flashVars.getVar(FlashVars.SESSION).ToString(), 3);

            _serverFacade.initialization(_socialNetwork.getUserId(), _flashVars.getVar(FlashVars.AUTH_KEY).ToString(),
                _flashVars.getVar(FlashVars.REQUEST_URL).ToString(), _flashVars.getVar(FlashVars.URL_FOR_LOGGING).ToString(),
                _flashVars.getVar(FlashVars.SESSION).ToString());

            // The immediate connection status is written through isOnline, so the server facade is
            // told the mode before any request in this sequence.
            isOnline = _checkConnectionHelper.getConnectionSatusImmediately();
            configureUrls();

            // Data files are refreshed and loaded, then logs are sent; each step finishes before
            // the next starts because the nested coroutines are yielded.
            yield return _coroutineHost.StartCoroutine(updateData(introModel));

            yield return _coroutineHost.StartCoroutine(sendLogs(introModel));

            logInstall();

            initResoursesController();

            // Date-format strings are set from localization, and the server-time base is then set
            // from the flash vars before authorization.
            init();

            initializationAdapter();

            // Waits for a successful authorize, which creates _user. A failed authorize only shows
            // an error popup, and this coroutine keeps waiting.
            yield return _coroutineHost.StartCoroutine(authorizeClient());

            _isInitializationPassed = true;
            if (_socialNetwork.isLoggedIn())
            {
                onLoginHandler();
            }

            // Products come from game.xml "prod" items after the data files are loaded, keyed by
            // "id"; multishape items and progress sync are initialized next.
            products = XmlDataAdapter.asDictionary(_gameXML.getItemsOfType("prod",
                false), "id");
            _gameXML.initMultishapeItems();
            _syncProgressManager.init();

            // The first command opens the menu; everything after that is driven by queued
            // commands.
            addCommand(new StartMenuData
            {
                ap = ap,
                model = introModel
            });

            // Each loop pass waits at least one frame and then until a command is available; the
            // matching coroutine is yielded, so commands run strictly one after another.
            object command;
            while (true)
            {
                command = null;

                while (command == null)
                {
                    yield return null;
                    command = getCommand();
                }

                StartMenuData data = command as StartMenuData;

                if (data != null)
                {
                    yield return _coroutineHost.StartCoroutine(processStartLoadMenu(data, introModel));
                    continue;
                }

                StartKitchenData startData = command as StartKitchenData;

                if (startData != null)
                {
                    yield return _coroutineHost.StartCoroutine(processStartKitchenWindow(startData));
                    continue;
                }

                StartGameData startGame = command as StartGameData;

                if (startGame != null)
                {
                    // A kitchen start with a recipe to try reports training mode in its SoundVO;
                    // any other start reports in-game mode. The start of progress is sent to
                    // analytics with the location id.
                    SoundVO sData = startGame.startKitchenData.tryRecipe != null ? new SoundVO {training = true} : new SoundVO {ingame = true};
                    WindowModelHelper.safeCall(OnChanged, "INGAME_START", sData);
                    DevToDevController.sendStartProgresstoDevToDev(startGame.startKitchenData.location.id);
                    yield return _coroutineHost.StartCoroutine(processKitchen(startGame));
                    continue;
                }

                StartShopData startShop = command as StartShopData;

                if (startShop != null)
                {
                    WindowModelHelper.safeCall(OnChanged, "INGAME_START", new SoundVO { shop = true });
                    yield return _coroutineHost.StartCoroutine(processShop(startShop));
                    continue;
                }

                // Win and lose both report INGAME_END before their result windows are shown; the
                // lottery result does not.
                ShowWinWnd winWindow = command as ShowWinWnd;

                if (winWindow != null)
                {
                    WindowModelHelper.safeCall(OnChanged, "INGAME_END", null);
                    yield return _coroutineHost.StartCoroutine(processWin(winWindow));
                    continue;
                }

                ShowLottertWnd lotteryType = command as ShowLottertWnd;

                if (lotteryType != null)
                {
                    yield return _coroutineHost.StartCoroutine(processLottery(lotteryType));
                    continue;
                }

                ShowLoseWnd loseWindow = command as ShowLoseWnd;

                if (loseWindow != null)
                {
                    WindowModelHelper.safeCall(OnChanged, "INGAME_END", null);
                    yield return _coroutineHost.StartCoroutine(processLose(loseWindow));
                    continue;
                }

                ShowMessageBox messageBoxData = command as ShowMessageBox;

                if (messageBoxData != null)
                {
                    yield return _coroutineHost.StartCoroutine(processMessageBox(messageBoxData));
                    continue;
                }
            }
        }

        /// <summary>
        /// Command for loading the menu scene; ap receives the scene load and model is the intro
        /// window's model.
        /// </summary>
        private class StartMenuData
        {
            public AsyncProcess ap;
            public IIntroModel model;
        }

        /// <summary>
        /// Command that starts a level in the kitchen scene; introModel is null when queued from a
        /// later screen.
        /// </summary>
        private class StartGameData
        {
            public IIntroModel introModel;
            public StartKitchenData startKitchenData;
        }

        /// <summary>
        /// Command that opens the shop using the kitchen data's map id and shop-after location.
        /// </summary>
        private class StartShopData
        {
            public StartKitchenData startKitchenData;
        }

        /// <summary>
        /// Command that shows the win window with the level's start data and result.
        /// </summary>
        private class ShowWinWnd
        {
            public StartGameData startGameData;
            public KitchenResult kitchenResult;
        }

        private class ShowLoseWnd
        {
            public StartGameData startGameData;
            public KitchenResult kitchenResult;
        }

        /// <summary>
        /// Carries no data; its type alone selects processLottery.
        /// </summary>
        private class ShowLottertWnd
        {
        }

        /// <summary>
        /// Command for a simple message box; onOk runs on any close result and may be null.
        /// </summary>
        private class ShowMessageBox
        {
            public string title;
            public string message;
            public Action onOk;
        }

        /// <summary>
        /// Loads the menu scene and reports its progress to the intro model from the 0.66 offset.
        /// It then initializes the user, updates audio preferences and shows the comics window
        /// first when ComicsView allows it. The start screen follows, and the client version is
        /// checked last.
        /// </summary>
        private IEnumerator processStartLoadMenu(StartMenuData menuData, IIntroModel introModel)
        {
            menuData.ap = _sceneManager.loadScene("menu", LoadSceneMode.Single);

            while (!menuData.ap.isDone)
            {
                introModel.setProgressSource(menuData.ap, 0.66f, menuData.ap.progress);
                yield return null;
            }

            while (!menuData.ap.isDone)
            {
                yield return null;
            }
            // Read before initUser, because initUser changes a hero of 0 to 2. Only users whose
            // hero was already set get the agreement popup.
            bool needToStartWindowStack = _user.hero != 0;
            initUser();
            _tSounds.UpdateAudioPreferences();
            if (ComicsView.CanBeShown())
            {
                _uiManager.showWindow(typeof(TComicsWindow), -1,
                    (sender, result) =>
                    {
                        ShowStartScreenWindow(needToStartWindowStack);
                    });
            }
            else
            {
                ShowStartScreenWindow(needToStartWindowStack);
            }
            checkForToUpdateClient();
            yield return null;
        }

        /// <summary>
        /// The start-screen window is always shown; the agreement popup follows only when
        /// requested.
        /// </summary>
        private void ShowStartScreenWindow(bool needToStartWindowStack)
        {
            _uiManager.showWindow(typeof(TStartScreenWindow));
            if (needToStartWindowStack)
            {
                AgreementPopupWindow.show(_uiManager);
            }
        }

        /// <summary>
        /// Returns false when the flash-var client version is current. Otherwise it shows a message
        /// box that cannot be closed, whose ok or cancel result opens the store URL built from the
        /// store prefix and bundle id, and returns true so callers stop their work.
        /// </summary>
        private bool checkForToUpdateClient()
        {
            if (VersionComparer.isCurrentVersionActual(
                    _flashVars.getVar(FlashVars.ACTIVE_CLIENT_VERSION).ToString(),
                    Application.version))
            {
                return false;
            }

            Window updateWindow = _uiManager.showWindow(typeof (TMessageBoxWindow), -1,
                (window, result) =>
                {
                    if ("ok".Equals(result) || "cancel".Equals(result))
                    {
                        Application.OpenURL(AppConstants.STORE_PREFFIX + AppConstants.BUNDLE_ID);
                    }
                });

            updateWindow.setData(_localization["UPDATE_TITLE"], _localization["UPDATE_TEXT"], _localization["UPDATE_BUTTON"]);

            IMessageBoxModel model = (IMessageBoxModel)updateWindow.model;
            model.disableClose = true;
            return true;
        }

        /// <summary>
        /// For level above 7, the start-windows stack runs, the given window closes, and at exactly
        /// level 8 the map moves to that level. At level 7 or below, if the tutorial is off, the
        /// stack runs and the method returns before tutorial initialization. Otherwise a kitchen
        /// start for the current map at the user's level is queued with no boosters or premium
        /// items. Example: level 5 with the tutorial on queues level 5 and initializes the
        /// tutorial; level 9 with the tutorial on runs the stack and also initializes the tutorial.
        /// </summary>
        public void showStartWindowClosed(IWindowModel winModel)
        {
            var mapNav = _container.Resolve<TMapNavigator>();
            if (_user.level > 7)
            {
                _coroutineHost.StartCoroutine(processStartWindows());

                if (winModel != null)
                {
                    _uiManager.closeWindow(winModel);
                }

                if (user.level == 8)
                {
                    ZonesController.goToLevel = instance.user.level;
                    updateMapsLocations(true);
                }
            }
            else
            {
                if (!enableTutorial)
                {
                    _coroutineHost.StartCoroutine(processStartWindows());

                    if (winModel != null)
                    {
                        _uiManager.closeWindow(winModel);
                    }

                    return;
                }

                IIntroModel introModel = null;
                Window introWindow = _uiManager.findWindow(typeof(IntroWindow));

                if (introWindow != null)
                {
                    introModel = (IIntroModel)introWindow.model;
                }

                StartKitchenData kData = new StartKitchenData
                {
                    boosters = new XmlNode[] { },
                    map = mapNav.currentMap,
                    mapId = mapNav.currentMapId,
                    premium = new XmlNode[] { },
                    location = mapNav.currentMap.getLevel(_user.level)
                };
                addCommand(new StartGameData { startKitchenData = kData, introModel = introModel });
            }

            if (enableTutorial)
            {
                _tutorialManager.initialization();
            }
        }

        /// <summary>
        /// Starts the start-windows stack on the coroutine host and waits frame by frame until its
        /// completion callback sets the local flag.
        /// </summary>
        private IEnumerator processStartWindows()
        {
            StartWindowsStack sws = _container.Resolve<StartWindowsStack>();

            bool _flag = false;
            _coroutineHost.StartCoroutine(sws.start(() =>
            {
                _flag = true;
            }));

            while (!_flag)
            {
                yield return null;
            }
        }

        /// <summary>
        /// A hero of 0 marks a new player: the hero is set to 2 and tutorial steps 1001 and 1002
        /// are sent to analytics. Both branches try to send the birthday, and the user data always
        /// goes to analytics at the end.
        /// </summary>
        private void initUser()
        {
            if (_user.hero == 0)
            {
                _user.hero = 2;

                DevToDev.Analytics.Tutorial(1001);
                DevToDev.Analytics.Tutorial(1002);

                sendBirthDayonFB();
            }
            else
            {
                sendBirthDayonFB();
            }

            DevToDevController.setUserData(_user);
        }

        /// <summary>
        /// Sends only when the SOCIAL_NETWORK flash var is "FB", the server has no birthday stored
        /// and the local user has one. The request passes no callbacks, so its outcome is ignored.
        /// </summary>
        private void sendBirthDayonFB()
        {
            if (_flashVars.getVar("SOCIAL_NETWORK").ToString() == "FB" && String.IsNullOrEmpty(user.serverBirthDay) && !String.IsNullOrEmpty(user.birthday))
            {
                _serverFacade.sendBirthday(null, null, user.birthday);
            }
        }

        /// <summary>
        /// Yields the shown message-box window, so the command loop waits for it to close; onOk
        /// runs for any close result when it is set.
        /// </summary>
        private IEnumerator processMessageBox(ShowMessageBox showMessageBoxData)
        {
            yield return _uiManager.showWindow(typeof(TMessageBoxWindow), -1,
                (wnd2, res) =>
                {
                    if (showMessageBoxData.onOk != null)
                    {
                        showMessageBoxData.onOk();
                    }
                }).setData(showMessageBoxData.title,
                    showMessageBoxData.message, null);
        }

        /// <summary>
        /// A shopAfterLocID of 0 or more moves the current level to the following one and
        /// recomputes the shop map id. For example, 4 sets currentLevelId to 5, while startShop's
        /// default of -1 leaves the level as it is. The game scene is loaded, the main game window
        /// gets the shop data, and the coroutine waits for that window to close. The shop is then
        /// freed, the menu scene is loaded, and the unlock window is checked.
        /// </summary>
        private IEnumerator processShop(StartShopData startGameData)
        {
            if (startGameData.startKitchenData.shopAfterLocID >= 0)
            {
                _user.currentLevelId = startGameData.startKitchenData.shopAfterLocID + 1;
                startGameData.startKitchenData.mapId = ShopHelper.checkNeedKitchen(_gameXML, _user.currentLevelId);
            }

            KitchenResult kitchenResult = null;

            _log.logFormat("START SHOP: mapId={0}, locationId = {1}", startGameData.startKitchenData.mapId,
                _user.currentLevelId);

            AsyncProcess ap = _sceneManager.loadScene("game", LoadSceneMode.Single);

            while (!ap.isDone)
            {
                yield return null;
            }

            Window kitchenWindow = _uiManager.findWindow(typeof(MainGameWindow));

            ((IMainGameModel)kitchenWindow.model).startData = startGameData.startKitchenData;

            // The handler detaches itself on the first close, so one close gives one result;
            // INGAME_END is reported at that moment.
            kitchenWindow.onClosed += (IChannelSender, result) =>
            {
                WindowModelHelper.safeCall(OnChanged, "INGAME_END", null);
                kitchenResult = (KitchenResult)result;
                kitchenWindow.onClosed = null;
            };

            while (kitchenResult == null)
            {
                yield return null;
            }

            TNewShop.instance.free();
            ap = _sceneManager.loadScene("menu", LoadSceneMode.Single);
            while (!ap.isDone)
            {
                yield return null;
            }
            TNewShop.instance.checkUnlockWindow();
        }

        /// <summary>
        /// Hides a visible tutorial, loads the game scene and hands the start data to the main game
        /// window. It then polls each frame: kitchen events arrive through kitchenCallback and the
        /// window's close gives the final result. After the loop, the result type chooses the next
        /// queued command, and for most results the menu scene is loaded again.
        /// </summary>
        private IEnumerator processKitchen(StartGameData startGameData)
        {
            KitchenResult kitchenResult = null;

            _log.logFormat("START KITCHEN: mapId={0}, locationId = {1}", startGameData.startKitchenData.map.id,
                startGameData.startKitchenData.location.id);

            if (_tutorial != null && _tutorial.Visible)
            {
                _tutorial.Visible = false;
            }

            AsyncProcess ap = _sceneManager.loadScene("game", LoadSceneMode.Single);
            if (startGameData.introModel != null)
            {
                while (!ap.isDone)
                {
                    yield return ap.isDone;
                }
            }
            while (!ap.isDone)
            {
                yield return null;
            }

            KitchenResult kitchenEvent = null;

            // The kitchen reports events mid-level through this callback; the loop below reads
            // them on the next frame.
            startGameData.startKitchenData.kitchenCallback = (evt) =>
            {
                kitchenEvent = evt;
            };

            Window kitchenWindow = _uiManager.findWindow(typeof(MainGameWindow));
            ((IMainGameModel)kitchenWindow.model).startData = startGameData.startKitchenData;
            kitchenWindow.onClosed += (IChannelSender, result) =>
            {
                kitchenResult = (KitchenResult)result;
                kitchenWindow.onClosed = null;
            };

            while (kitchenResult == null)
            {
                if (kitchenEvent != null)
                {
                    switch (kitchenEvent.type)
                    {
                        case "RESULT_NEED_ITEM":
                            Buy buyer = _container.Resolve<Buy>();
                            // The event is copied and cleared before the buy dialog opens, so the
                            // same event is not handled again on later frames while the dialog is
                            // open.
                            KitchenResult eventCopy = kitchenEvent;
                            kitchenEvent = null;

                            buyer.item(eventCopy.needItemData,
                                () => //yes
                                {
                                    TKitchen.instance.showNeedItems(eventCopy.needItemData.item);
                                    eventCopy = null;
                                },
                                () => //no
                                {
                                    // Declining the purchase builds a RESULT_EXIT result that ends
                                    // the loop, and detaches onClosed so a later window close
                                    // cannot overwrite it. It then queues a message box naming the
                                    // missing item. Because RESULT_EXIT then queues a
                                    // StartKitchenData, the message box is handled before the
                                    // level popup reopens.
                                    kitchenResult = new KitchenResult();
                                    kitchenResult.type = "RESULT_EXIT";
                                    kitchenWindow.onClosed = null;
                                    addCommand(new ShowMessageBox()
                                    {
                                        title = _localization["NO_TECHNIK"],
                                        message = _localization["NEED_TECHNIK"] + eventCopy.needItemData.name,
                                        onOk = () => { _log.logWarning("NOT IMPLEMENTED"); }
                                    });
                                }, true, false, false);
                            break;
                    }
                }

                // Checked every frame while the level runs, so a start screen that opens during
                // play is closed.
                Window startWindow = _uiManager.findWindow(typeof(TStartScreenWindow));
                if (startWindow != null)
                {
                    _uiManager.closeWindow(startWindow);
                }

                yield return null;
            }
            // The kitchen is freed with true only for RESULT_LOSE.
            TKitchen.instance.free(kitchenResult != null && kitchenResult.type == "RESULT_LOSE");

            switch (kitchenResult.type)
            {
                case "RESULT_WIN":
                    addCommand(new ShowWinWnd
                    {
                        startGameData = startGameData,
                        kitchenResult = kitchenResult
                    });
                    break;

                case "RESULT_LOSE":
                    addCommand(new ShowLoseWnd
                    {
                        startGameData = startGameData,
                        kitchenResult = kitchenResult
                    });
                    break;

                case "LOTTERY":
                    addCommand(new ShowLottertWnd());
                    break;

                // Exiting clears the zone's start location, moves the character in the background
                // and queues the level popup for the same location. check1010 is false, so no
                // extra popup comes before it.
                case "RESULT_EXIT":
                    WindowModelHelper.safeCall(OnChanged, "EXIT_TRAINING_MODE", null);

                    startGameData.startKitchenData.map.playerZone.startLocation = null;

                    startGameData.startKitchenData.location.MoveCharacterInBackground();

                    addCommand(new StartKitchenData
                    {
                        map = startGameData.startKitchenData.map,
                        location = startGameData.startKitchenData.location,
                        check1010 = false
                    });
                    break;

                case "EXIT_FROM_LEVEL":
                    WindowModelHelper.safeCall(OnChanged, "INGAME_END", null);
                    WindowModelHelper.safeCall(OnChanged, Game.field_levelEnd, null);
                    break;

                case "RESULT_REPLAY":
                    _log.logWarning("NOT IMPLEMENTED");
                    break;

                // At user level 8 the level-end event fires and the tutorial level is marked
                // ended. The player's floor and start location are then set to the previous level,
                // map.getLevel(7), and after a 2 second delay with input blocked the map moves to
                // the result's location. At any other level the next level is queued without
                // boosters, and yield break skips the menu reload so the game scene loads straight
                // away.
                case "RESULT_WIN_AND_GO_TO_NEXT":
                    if (user.level == 8)
                    {
                        WindowModelHelper.safeCall(OnChanged, Game.field_levelEnd, null);
                        ZonesController.isTutorialLevelEnded = true;
                        TLocation prevLocation = kitchenResult.map.getLevel(user.level - 1);
                        kitchenResult.map.playerZone.playerFloorID = kitchenResult.map.playerZone.getFloorByLevel(prevLocation).id;
                        kitchenResult.map.playerZone.startLocation = prevLocation;
                        _coroutineHost.StartCoroutine(delayAfterLevel(2f, () =>
                        {
                            ZonesController.goToLevel = kitchenResult.loc.id;
                            updateMapsLocations(true);
                        }));
                    }
                    else
                    {
                        StartKitchenData nextData = new StartKitchenData();
                        nextData.map = kitchenResult.map;
                        nextData.location = kitchenResult.loc;
                        nextData.tryRecipe = null;
                        nextData.boosters = new XmlNode[] { };
                        nextData.premium = new XmlNode[] { };
                        addCommand(new StartGameData { startKitchenData = nextData });
                        yield break;
                    }
                    break;
            }

            // Every other result, and level 8 of RESULT_WIN_AND_GO_TO_NEXT, returns to the menu
            // scene before the next command runs.
            ap = _sceneManager.loadScene("menu", LoadSceneMode.Single);
            while (!ap.isDone) {
                yield return null;
            }
        }

        /// <summary>
        /// User input is blocked for the whole wait and unblocked before the callback runs;
        /// WaitForSeconds counts scaled game time.
        /// </summary>
        private IEnumerator delayAfterLevel(float delayTime, System.Action callback)
        {
            _tutorial.blockUserInput(true);
            yield return new WaitForSeconds(delayTime);
            _tutorial.blockUserInput(false);
            callback();
        }

        /// <summary>
        /// With check1010 set, checkAction1010 may show its popup first and opens the level popup
        /// only from its close callback, so wnd stays null until then. The loop waits for the level
        /// popup's result, and check1010 is then cleared so reused data does not show that popup
        /// again.
        /// </summary>
        private IEnumerator processStartKitchenWindow(StartKitchenData startKitchenData)
        {
            StartLevelModel.Result popupResult = null;
            Window wnd = null;

            if (startKitchenData.check1010)
            {
                checkAction1010(startKitchenData,
                    () =>
                    {
                        wnd = _uiManager.showWindow(typeof(StartLevelWindow),
                            -1,
                            (sender, result) => { popupResult = (StartLevelModel.Result) result; }).setData(startKitchenData);
                    });
            }
            else
            {
                wnd = _uiManager.showWindow(typeof (StartLevelWindow), -1,
                    (sender, result) => { popupResult = (StartLevelModel.Result) result; }).setData(startKitchenData);
            }

            while (popupResult == null)
            {
                yield return null;
            }

            startKitchenData.check1010 = false;

            StartLevelModel model = (StartLevelModel) wnd.model;

            switch (popupResult.type)
            {
                case "RESULT_CANCEL":
                    break;

                // Play and try-recipe share one path: the chosen recipe item, boosters and premium
                // items are copied into the start data and a kitchen start is queued.
                case "RESULT_PLAY":
                case "RESULT_TRY_RECIPE":
                    startKitchenData.tryRecipe = popupResult.item;
                    startKitchenData.boosters = popupResult.boosters;
                    startKitchenData.premium = popupResult.premium;
                    addCommand(new StartGameData {startKitchenData = startKitchenData});
                    break;

                case "RESULT_BUY_PREMIUM":
                    _log.logWarning("NOT IMPLEMENTED");
                    break;

                // Random.Next(1, 3) returns 1 or 2, so the notification text key is
                // CHALLENGE_NOTIFICATION_1 or CHALLENGE_NOTIFICATION_2; it is sent only once the
                // online check passes.
                case "RESULT_CHALLANGE":
                    OnlineChecker.checkOnline(() =>
                    {
                        string[] challengeArray = new string[] { model.challengeUid };
                        System.Random random = new System.Random();
                        int type = random.Next(1, 3);
                        _socialNetwork.sendNotification(string.Empty,
                                                        getText("CHALLENGE_NOTIFICATION_" + type),
                                                        challengeArray,
                                                        string.Empty);
                    }, true);
                    break;

                // Shop from the level popup marks the data as a shop and recomputes the map id for
                // the current level. On a bonus level, the current level becomes the location
                // XML's openingLevel attribute before the shop command is queued.
                case "RESULT_SHOP":
                    startKitchenData.isShop = true;
                    int num = ShopHelper.checkNeedKitchen(_gameXML, _user.currentLevelId);
                    startKitchenData.mapId = num;
                    if (startKitchenData.location.isBonusLevel)
                    {
                        _user.currentLevelId = XmlDataAdapter.attrAsInt(startKitchenData.location.location.xml, "openingLevel", false);
                    }
                    addCommand(new StartShopData {startKitchenData = startKitchenData});
                    break;

                case "RESULT_INVITE":
                    _log.logWarning("NOT IMPLEMENTED");
                    break;
            }
        }

        /// <summary>
        /// Shows the lottery exchange window, reports field_levelEnd and waits until the window's
        /// close callback clears the flag.
        /// </summary>
        private IEnumerator processLottery(ShowLottertWnd lotteryData)
        {
            bool wndOpen = true;

            _uiManager.showWindow(typeof(LotteryExchangeWindow), -1,
                (sender, result) =>
                {
                    wndOpen = false;
                });

            WindowModelHelper.safeCall(OnChanged, Game.field_levelEnd, null);

            while (wndOpen)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Shows the finish window with the level data, clears afterLoose, may show the rate-us
        /// popup and reports field_levelEnd. Once the window closes, a missing or mistyped result
        /// is handled as RESULT_CANCEL.
        /// </summary>
        private IEnumerator processWin(ShowWinWnd winData)
        {
            FinishLevelModel.Result popupResult = null;

            Window finishLevelWnd = _uiManager.showWindow(typeof (FinishLevelWindow), -1,
                (sender, result) =>
                {
                    popupResult = result as FinishLevelModel.Result;
                });

            IFinishLevelModel model = (IFinishLevelModel) finishLevelWnd.model;
            StartKitchenData kData = winData.startGameData.startKitchenData;
            kData.afterLoose = false;

            showRateUsPopup(kData);
            model.setLevelData(kData, winData.kitchenResult);
            WindowModelHelper.safeCall(OnChanged, Game.field_levelEnd, null);

            // Yielding the window waits until it closes; the close hands over the result in the
            // same call.
            yield return finishLevelWnd;

            switch (popupResult != null ? popupResult.type : "RESULT_CANCEL")
            {
                case "RESULT_CANCEL":
                    break;

                case "RESULT_NEXT":
                    checkWallPosts(kData.map);
                    break;

                // Before the shop opens, the player's start position is set to the user's current
                // level, and the shop-after location id from the popup is passed on.
                case "RESULT_SHOP":
                    kData.map.playerZone.setStartPlayerPosition(kData.map.getLevel(_user.level));
                    startShop(popupResult.afterLocId);
                    break;

                case "RESULT_INVITE":
                    _log.logWarning("NOT IMPLEMENTED");
                    break;

                case "RESULT_CHALLANGE":
                    OnlineChecker.checkOnline(() =>
                    {
                        string[] challengeArray = new string[] { model.challengeUid };
                        _socialNetwork.sendNotification("title", "message", challengeArray, string.Empty);
                    }, true);
                    break;
            }
        }

        /// <summary>
        /// The rate-us check receives the finished location's id plus one.
        /// </summary>
        private void showRateUsPopup(StartKitchenData kData)
        {
            _popupManager.ShowRateUS(kData.location.id + 1);
        }

        /// <summary>
        /// Picks the first matching case. An active block post on the last open level shows the
        /// blockpost window. Otherwise an active unlock on the last open level shows the unlock
        /// window. Otherwise, on a level that is not a bonus level, outside an active viral quest
        /// and with no beginner-kit offer window open, the map moves to the next level. For
        /// example, a location code of 12 sets both goToLevel and TMap.startLevel to 13.
        /// </summary>
        private void checkWallPosts(TMap map)
        {
            TLocation location = map.getLevel(_user.currentLevelId);
            int locationId = location.id;
            bool isBonusLevel = location.isBonusLevel;
            bool levelIsLast = locationId == _user.maxOpenLevelId;
            bool isInViralQuest = false;

            JsonData viralData = _user.viralQuestInfo;

            // The viral quest counts as active only when its info is a JSON object, not an array,
            // and its "s" value is 1.
            if (viralData != null && !viralData.IsArray && JsonDataAdapter.hasOwnProperty(viralData, "s") &&
                (int)user.viralQuestInfo["s"] == 1)
            {
                isInViralQuest = true;
            }

            if (map.Posts.activePost != null && levelIsLast)
            {
                OpenBlockPostWindow(map);
            }
            else if (_unlocksAll.activedUnlock != null && levelIsLast)
            {
                OpenUnlockWindow(_unlocksAll.activedUnlock.id);
            }
            else if (!isBonusLevel && !isInViralQuest && _uiManager.findWindow(typeof(TOfferBeginnersKit)) == null)
            {
                ZonesController.goToLevel = location.location.code + 1;
                TMap.startLevel = ZonesController.goToLevel;
                updateMapsLocations(true);
            }
        }

        private void OpenBlockPostWindow(TMap map)
        {
            Window wnd = _uiManager.showWindow(typeof(TStopBlockpostWindow));
            (wnd.model as IStopBlockpostModel).PostData = map.Posts.activePost;
        }

        /// <summary>
        /// The unlock window's model gets the current level and the given unlock id; when it
        /// closes, the player is placed back at the user's level and currentLevelId is reset to
        /// that level.
        /// </summary>
        private void OpenUnlockWindow(int locationID)
        {
            Window wnd = _uiManager.showWindow(typeof(UnlockEpisodeWindow),
                -1,
                (sender, result) =>
                {
                    TMapNavigator mapNav = _container.Resolve<TMapNavigator>();
                    TMap currentMap = mapNav.currentMap;
                    currentMap.playerZone.setStartPlayerPosition(currentMap.getLevel(_user.level));
                    _user.currentLevelId = _user.level;
                });

            UnlockEpisodeModel unlockEpisodeModel = (UnlockEpisodeModel)wnd.model;
            unlockEpisodeModel.idLevel = _user.currentLevelId;
            unlockEpisodeModel.id = locationID;
        }

        /// <summary>
        /// A null close action is logged and nothing else runs. After a loss on a current level
        /// above 8, the popup manager's Show1010 popup is shown and receives close. In every other
        /// case close runs at once; for example, after a loss on level 8 the level popup opens
        /// directly.
        /// </summary>
        private void checkAction1010(StartKitchenData startKitchenData, Action close)
        {
            if (close == null)
            {
                _log.logWarning("<-- Close Action must be set! -->");
                return;
            }

            if (startKitchenData.afterLoose)
            {
                if (_user.currentLevelId > 8)
                {
                    _popupManager.Show1010(startKitchenData, close);
                }
                else
                {
                    close();
                }
            }
            else
            {
                close();
            }
        }

        /// <summary>
        /// Shows the fail window with the level data, reports field_levelEnd and waits for a
        /// result. The replay data it prepares carries check1010 and afterLoose, so reopening the
        /// level goes through checkAction1010.
        /// </summary>
        private IEnumerator processLose(ShowLoseWnd loseData)
        {
            FailLevelModel.Result popupResult = null;

            Window finishLevelWnd = _uiManager.showWindow(typeof(FailLevelWindow), -1,
                (sender, result) => { popupResult = (FailLevelModel.Result)result; });

            IFailLevelModel model = (IFailLevelModel)finishLevelWnd.model;
            model.setLevelData(loseData.startGameData.startKitchenData, loseData.kitchenResult);

            WindowModelHelper.safeCall(OnChanged, Game.field_levelEnd, null);

            while (popupResult == null)
            {
                yield return null;
            }

            StartKitchenData data = new StartKitchenData
            {
                map = loseData.startGameData.startKitchenData.map,
                location = loseData.startGameData.startKitchenData.location,
                check1010 = true,
                afterLoose = true
            };

            switch (popupResult.type)
            {
                // Cancel and replay both queue the same location again with replay set, so the
                // fail window always leads back to the level popup for those two results.
                case "RESULT_CANCEL":
                case "RESULT_REPLAY":
                    data.replay = true;
                    addCommand(data);
                    break;

                case "RESULT_TRY_RECIPE":
                    _log.logWarning("NOT IMPLEMENTED");
                    break;

                case "RESULT_CHALLANGE":
                    OnlineChecker.checkOnline(() =>
                    {
                        string[] challengeArray = new string[] { model.challengeUid };
                        System.Random random = new System.Random();
                        int type = random.Next(1, 3);
                        _socialNetwork.sendNotification(string.Empty,
                                                        getText("CHALLENGE_NOTIFICATION_" + type),
                                                        challengeArray,
                                                        string.Empty);
                    }, true);
                    break;

                case "RESULT_SHOP":
                    _log.logWarning("NOT IMPLEMENTED");
                    break;

                case "RESULT_INVITE":
                    _log.logWarning("NOT IMPLEMENTED");
                    break;
            }
        }

        /// <summary>
        /// Date-format strings are taken from localization; gameProcess calls this after the data
        /// files have loaded.
        /// </summary>
        private void init()
        {
            ILocalization localization = _container.Resolve<ILocalization>();
            DateFormater.setStrings(localization["SECONDS"],
                                    localization["MINETS"],
                                    localization["HOUR"],
                                    localization["DAY"],
                                    localization["YEAR"]);

        }

        /// <summary>
        /// The STAT_URL flash var is used as the server URL for both the data updater and the offer
        /// loader.
        /// </summary>
        private void configureUrls()
        {
            string url = _flashVars.getVar(FlashVars.STAT_URL).ToString();

            IDataUpdater dataUpdater = _container.Resolve<IDataUpdater>();
            dataUpdater.setServerUrl(url);

            OfferLoader offerLoader = _container.Resolve<OfferLoader>();
            offerLoader.setServerUrl(url);
        }

        /// <summary>
        /// Sends the full log set and reports its progress to the intro model from the 0.33 offset
        /// until the send finishes.
        /// </summary>
        private IEnumerator sendLogs(IIntroModel introModel)
        {
            LogManager logManager = _container.Resolve<LogManager>();

            AsyncProcess ap = logManager.sendLogs(SendLogController.SendLogType.FULL);
            while (!ap.isDone)
            {
                introModel.setProgressSource(ap, 0.33f, ap.progress * 0.66f);
                yield return null;
            }

            while (!ap.isDone)
            {
                yield return null;
            }
        }

        private void initResoursesController()
        {
            IResourcesAccruingController controller = _container.Resolve<IResourcesAccruingController>();
            controller.init();
        }

        /// <summary>
        /// Waits for the data update and reports progress from offset 0. It then makes up to two
        /// attempts to load localization and every XML wrapper. A failure in any load skips the
        /// rest of that attempt, logs the attempt index and exception, and restores all data before
        /// retrying. After a second failure the method carries on with whatever was loaded.
        /// </summary>
        private IEnumerator updateData(IIntroModel introModel)
        {
            IDataUpdater dataUpdater = _container.Resolve<IDataUpdater>();

            AsyncProcess ap = dataUpdater.update();

            while (!ap.isDone)
            {
                introModel.setProgressSource(ap, 0, ap.progress * 0.33f);
                yield return null;
            }

            while (!ap.isDone)
            {
                yield return null;
            }

            ILocalization localization = _container.Resolve<ILocalization>();

            for (int i = 0; i < 2; ++i)
            {
                try
                {
                    localization.load();
                    _gameXML.load();
                    _paymentsXML.load();
                    _offersXML.load();
                    _specialOffersXML.load();
                    _actionsXML.load();
                    _tourXML.load();
                    _bannersXML.load();
                    _langsXML.load();
                    break;
                }
                catch (System.Exception e)
                {
                    _log.logErrorFormat("cannot load model: {0}", i);
                    _log.logException(e);
                    dataUpdater.restoreAll();
                }
            }

            // The log and install URLs and the tester accounts come from the data updater, so they
            // reflect the refreshed data.
            _serverFacade.updateUrls(dataUpdater.logsUrl, dataUpdater.installsUrl);
            string[] testerAccounts = dataUpdater.testerAccounts;
            _purchasesManager.setTesterAccounts(testerAccounts);
        }

        /// <summary>
        /// The success callback stores the reply, and the loop waits until it is non-null before
        /// running succeeded. The failure callback only shows an error popup, so after a failure
        /// this coroutine and its callers keep waiting.
        /// </summary>
        private IEnumerator authorizeClient(Action succeeded = null)
        {
            object result = null;

            _serverFacade.authorize(res =>
            {
                authorizationSucceeded(res);
                result = res;
            },
                                    authorizationFailed,
                                    _flashVars.getVar(FlashVars.USER_ID).ToString());

            while (result == null)
            {
                yield return null;
            }

            if (succeeded != null)
            {
                succeeded();
            }
        }

        /// <summary>
        /// The server time is taken from the reply before the user is built. IMUser is resolved and
        /// initialized from the same reply, and the popup manager is then given the user.
        /// </summary>
        private void authorizationSucceeded(object result)
        {
            _log.log("SUCCESS");
            JsonData serverObj = (JsonData)result;
            initFormAuth(serverObj);

            _user = _container.Resolve<IMUser>();
            _user.init(serverObj);

            _popupManager.InitUser(_user);
        }

        /// <summary>
        /// When the reply has "u" with "st", that value becomes the server time and the timer
        /// divided by 1000 becomes the matching start point. Without them the base set by
        /// initializationAdapter stays.
        /// </summary>
        private void initFormAuth(JsonData serverObj)
        {
            if (JsonDataAdapter.hasOwnProperty(serverObj, "u"))
            {
                JsonData userData = serverObj["u"];

                if (JsonDataAdapter.hasOwnProperty(userData, "st"))
                {
                    serverTimeVr = (int)userData["st"];
                    applicationStartTime = _time.getTimer() / 1000;
                }
            }
        }

        /// <summary>
        /// The error text is logged and shown in an error popup; _user stays unchanged.
        /// </summary>
        private void authorizationFailed(string error)
        {
            _log.logErrorFormat("AUTH_ERROR: {0}", error);
            _uiManager.showWindow(typeof(ErrorPopupWindow)).setData(error);
        }

        /// <summary>
        /// Does nothing when the down panel has no instance.
        /// </summary>
        public void updateTaskButton(int completedTaskCount)
        {
            if (TDownPanelView.instance != null)
            {
                TDownPanelView.instance.updateTaskButton(completedTaskCount);
            }
        }

        /// <summary>
        /// Queues the level popup for the given location; check1010 keeps its default in
        /// StartKitchenData.
        /// </summary>
        public void startGame(TMap map, TLocation location)
        {
            addCommand(new StartKitchenData
            {
                map = map,
                location = location
            });
        }

        /// <summary>
        /// The map id is computed for the user's current level when the command is queued.
        /// afterLocID -1 leaves the current level unchanged in processShop.
        /// </summary>
        public void startShop(int afterLocID = -1)
        {
            int num = ShopHelper.checkNeedKitchen(_gameXML, _user.currentLevelId);
            addCommand(new StartShopData
            {
                startKitchenData = new StartKitchenData
                {
                    isShop = true,
                    shopAfterLocID = afterLocID,
                    mapId = num
                }
            });
        }

        /// <summary>
        /// Number of commands still waiting for the gameProcess loop.
        /// </summary>
        public int getCommandCount
        {
            get { return _commands.Count; }
        }

        private void addCommand(object cmd)
        {
            _commands.Add(cmd);
        }

        /// <summary>
        /// Returns the oldest queued command and removes it, or null when the queue is empty, which
        /// makes gameProcess wait another frame.
        /// </summary>
        private object getCommand()
        {
            if (_commands.Count > 0)
            {
                object rv = _commands[0];
                _commands.RemoveAt(0);
                return rv;
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string while localization is null, otherwise the localized text for the
        /// key.
        /// </summary>
        public string getText(string name)
        {
            return (_localization != null) ? _localization[name] : string.Empty;
        }

        /// <summary>
        /// Only the first non-negative value is kept and passed to addStatistics under
        /// "firstAction"; later calls return at once.
        /// </summary>
        public void firstAction(int firstAction_)
        {
            if (_firstAction >= 0)
            {
                return;
            }

            _firstAction = firstAction_;
            addStatistics("firstAction", new Dictionary<string, object> { { "action", _firstAction } }, false);
        }

        /// <summary>
        /// The event, data and send flag are not used; each call only logs a warning.
        /// </summary>
        public void addStatistics(string evt, Dictionary<string, object> data = null,
            bool forseSend = false)
        {
            _log.logWarning("NOT IMPLEMENTED");
        }

        /// <summary>
        /// Returns when the user has no app friends. Otherwise each friend is appended to the list
        /// for its level string; for example, friends at levels 3, 3 and 5 give "3" with two
        /// entries and "5" with one. field_friendsProgressUpdate is then reported.
        /// </summary>
        public void initFriendsProgress()
        {
            if (user.appFriends == null)
            {
                return;
            }

            foreach (BaseUser item in user.appFriends)
            {
                List<BaseUser> list;

                if (!friendsMapProgress.TryGetValue(item.level.ToString(), out list))
                {
                    friendsMapProgress.Add(item.level.ToString(), new List<BaseUser>());
                    friendsMapProgress[item.level.ToString()].Add(item);
                }
                else
                {
                    friendsMapProgress[item.level.ToString()].Add(item);
                }
            }

            if (user.appFriends != null)
            {
                _log.logWarning("NOT IMPLEMENTED");
            }

            WindowModelHelper.safeCall(OnChanged, Game.field_friendsProgressUpdate, null);
        }

        /// <summary>
        /// HTTP_SERVER_UNIXTIME, with a default of 0, is parsed as an int. A positive value becomes
        /// the server time; otherwise the local unix time is used. The timer divided by 1000 is
        /// stored as the matching start point.
        /// </summary>
        private void initializationAdapter()
        {
            int timestamp = int.Parse(_flashVars.getVar(FlashVars.HTTP_SERVER_UNIXTIME, 0).ToString());
            serverTimeVr = timestamp > 0 ? timestamp : _time.unixTimeStamp();
            applicationStartTime = _time.getTimer() / 1000;
        }

        /// <summary>
        /// Sends the preloader step to analytics only when a user exists and is at level 0.
        /// </summary>
        private void devtodevLoader(string step)
        {
            if (_user != null && _user.level == 0)
            {
                DevToDev.CustomEventParams param = new DevToDev.CustomEventParams();
                param.AddParam("Loading_Preloader", step);
                DevToDevController.instance.customEvent("Preloader_loading", param);
            }
        }

        /// <summary>
        /// Server time in seconds at this moment. Example: serverTimeVr 1000, applicationStartTime
        /// 50 and a current timer of 80000 give 1000 + 80 - 50 = 1030.
        /// </summary>
        public int serverTime
        {
            get
            {
                return (int)(serverTimeVr + _time.getTimer() / 1000 - applicationStartTime);
            }
        }

        /// <summary>
        /// Returns false for users above level 7. Otherwise it queues a kitchen start for the
        /// current map at the user's level with the intro model, if the intro window is open, and
        /// returns true.
        /// </summary>
        private bool checkAutoStart()
        {
            if (_user.level > 7)
            {
                return false;
            }

            var mapNav = _container.Resolve<TMapNavigator>();
            Window introWindow = _uiManager.findWindow(typeof(IntroWindow));
            IIntroModel introModel = null;
            if (introWindow != null)
            {
                introModel = (IIntroModel)introWindow.model;
            }

            StartKitchenData kData = new StartKitchenData
            {
                boosters = new XmlNode[] { },
                map = mapNav.currentMap,
                mapId = mapNav.currentMapId,
                premium = new XmlNode[] { },
                location = mapNav.currentMap.getLevel(_user.level)
            };

            addCommand(new StartGameData { startKitchenData = kData, introModel = introModel });

            return true;
        }

        public XmlNode getLocation(string locationId, bool isBonusLevel = false)
        {
            return gameXML.getLocation(locationId, isBonusLevel);
        }

        /// <summary>
        /// Moves the map through the navigator; levelComplete is passed on and its second flag is
        /// always false here.
        /// </summary>
        public void updateMapsLocations(bool levelComplete = false)
        {
            var mapNav = _container.Resolve<TMapNavigator>();
            mapNav.updateMapsLocations(levelComplete, false);
        }

        /// <summary>
        /// Opens the bank once the online check passes, telling it whether the missing currency is
        /// gold.
        /// </summary>
        public void showNoValuteAlert(bool valuteIsGold = true)
        {
            OnlineChecker.checkOnline(() =>
            {
                Window wn = _uiManager.showWindow(typeof(TBank));
                ((IBankModel)wn.model).setData(valuteIsGold);
            }, true);
        }

        public TutorialManager TutorialManager
        {
            get { return _tutorialManager; }
        }

        /// <summary>
        /// Tick from ITickable has no body; timer updates run in the updateTimers coroutine.
        /// </summary>
        public void Tick()
        {
        }

        /// <summary>
        /// Offer ids "1008", "1015" and "1016" hide the start offer when one exists; any other id
        /// is ignored.
        /// </summary>
        public void updateOffersVisability(string offerId)
        {
            switch (offerId)
            {
                case "1008":
                case "1015":
                case "1016":

                    if (TStartOffer.instance)
                    {
                        TStartOffer.instance.hide();
                    }
                    break;
            }
        }
    }
}
