/*
 * Registers the application's services with the Zenject container for the whole project.
 * InstallBindings maps interfaces to implementations, mostly as single shared instances. A few
 * types are transient and get a fresh object for each injection, and factories build map,
 * location, post, floor and chest objects. Helper methods group the loaders, the social adapter,
 * the customizers, the log system and the purchases. Several bindings pass config file paths or
 * other constructor values through WithArguments, and some components are created on this
 * installer's game object or from prefabs in Resources.
 */
using UnityEngine;
using Zenject;
using Xmls;
using Purchases.Validators;
using Purchases;
using ui;
using LogSupport;
using tutorialLib;
using Server;
using Engine;
using Payments;
using mapLib;
using app;
using Net;
using Xml.UserDatas;
using Engine.Net;
using Engine.Guid;
using Engine.DataUpdater;
using Engine.Cache;
using Engine.Time;
using Social;
using Services;
using Models.Resources;
using PopupManagers;
using kitchenLib;
using map;
using Xml.Quizzes;
using FileSystem;
using Engine.FileSystem;
using Engine.Localization;
using Engine.Net.Queue;
using Customization.restaurant;
using itemsLib;
using mapLib.Interfaces;
using Models;
using PopupManagers.Animations;
using Purchases.LoadProductsManagements;
using Kitchen;
using analytics;
using Map;
using BonusTimeLimitManager;
using itemsModel;
using Payments.RewardParsers;
using shop;
using utils;
using sound;
using stat;
using buy;
using Models.Utils;
using Models.Quizzes;
using mapFactoyModel;

public class ProjectInstaller : MonoInstaller {
    public override void InstallBindings() {
        // FromNewComponentOn adds the CoroutineHost as a component on the installer's own game
        // object, so coroutines run on that object.
        Container.Bind<ICoroutineHost>().To<CoroutineHost>().FromNewComponentOn(gameObject).AsSingle();
        Container.Bind<ISocialManager>().To<SocialManager>().AsSingle();
        Container.Bind<ISyncProgressManager>().To<SyncProgressManager>().AsSingle();
        Container.Bind<ICheckConnectionHelper>().To<CheckConnectionHelper>().AsSingle();
        Container.Bind<IGameEventsManager>().To<GameEventsManager>().AsSingle();
        Container.Bind<IBaseSocialNetwork>().To<BaseSocialNetwork>().AsSingle();
        Container.Bind<ITFriends>().To<TFriends>().AsSingle();
        
        Container.Bind<ILog>().To<Log>().AsSingle();
        // Zenject builds objects when they are first resolved, not in binding order. The order of
        // these calls and helpers therefore only groups related bindings and does not decide
        // construction order.
        bindLoaders();
        // WithArguments values are matched by type to constructor parameters the container cannot
        // supply; here the two strings go to the ResourceManager constructor, and its other
        // parameters come from the container.
        Container.Bind<IResourceManager>().To<ResourceManager>().AsSingle().WithArguments("config/resourceManager.json", "Assets/ResourcesForAssetBundles/");
        Container.Bind<ISceneLoader>().To<SceneLoader>().AsSingle();
        Container.Bind<ISceneManager>().To<SceneManager>().AsSingle().WithArguments("config/sceneManager.json");
        // UIView is instantiated from the Resources prefab UI/UIView, and the IUIView component is
        // taken from that instance; AsSingle keeps that one instance.
        Container.Bind<IUIView>().FromComponentInNewPrefabResource("UI/UIView").AsSingle();
        Container.Bind<IUIManager>().To<UIManager>().AsSingle();
        // UIBinder is bound to itself rather than to an interface, so consumers must inject the
        // concrete class.
        Container.Bind<UIBinder>().AsSingle().WithArguments("config/ui.json");
        Container.Bind<TutorialManager>().AsSingle();
        Container.Bind<Tutorial>().AsSingle();
        Container.Bind<IFileSystem>().To<StdFileSystem>().AsSingle();
        Container.Bind<ILanguageSource>().To<LanguageSource>().AsSingle();
        Container.Bind<IFileCache>().To<FileCache>().AsSingle().WithArguments(string.Empty);
        Container.Bind<ILocalization>().To<Localization>().AsSingle().WithArguments("config/");
        Container.Bind<IRandom>().To<Engine.Random>().AsSingle();

        Container.Bind<NetConfig>().AsSingle().WithArguments("config/networkConfiguration.json");
        Container.Bind<IReachability>().To<Reachability>().AsSingle();
        // One updater: Game sets its server URL in configureUrls and runs update() later.
        Container.Bind<IDataUpdater>().To<DataUpdater>().AsSingle().WithArguments("config/updatableFiles.json");

        Container.Bind<FlashVars>().AsSingle();

        bindAdapters();

        Container.Bind<IUserGuidProvider>().To<UserGuidProvider>().AsSingle();
        Container.Bind<IAdvertisingIdentifierProvider>().To<AdvertisingIdentifierProvider>().AsSingle(); 
        Container.Bind<IURLRequestExecutor>().To<URLRequestExecutor>().AsSingle().WithArguments(true);
        Container.Bind<IURLLoader>().To<URLLoader>().AsSingle();
        Container.Bind<IHTTPService>().To<HTTPService>().AsSingle();
        Container.Bind<IServerFacade>().To<ServerFacade>().AsSingle();
        Container.Bind<ILocalServer>().To<LocalServer>().AsSingle();
        Container.Bind<IDownloadManager>().To<DownloadManager>().AsSingle();
        
        // BindInterfacesTo registers every interface Game implements against one shared Game
        // instance, so injecting any of them yields the same object.
        Container.BindInterfacesTo<Game>().AsSingle();

        Container.Bind<ITime>().To<Engine.Time.Time>().AsSingle();
        Container.Bind<ITimersManager>().To<TimersManager>().AsSingle();

        Container.Bind<GameXmlWrapper>().AsSingle();
        Container.Bind<OffersXmlWrapper>().AsSingle();
        Container.Bind<ActionsXmlWrapper>().AsSingle();
        Container.Bind<TournamentXmlWrapper>().AsSingle();
        Container.Bind<SpecialOffersWrapper>().AsSingle();
        Container.Bind<BannersXmlWrapper>().AsSingle();
        Container.Bind<PaymentsXmlWrapper>().AsSingle();
        Container.Bind<LangsXmlWrapper>().AsSingle();
        Container.Bind<AdvertismentXmlWrapper>().AsSingle();
        Container.Bind<advertising.AdsViewController>().AsSingle();
        Container.Bind<IShowPopupManager>().To<ShowPopupManager>().AsSingle();
        Container.Bind<FakeOpeningItemUtil>().AsSingle();
        Container.Bind<InteractWithQuiz>().AsSingle();

        // The integer 31 is supplied to the TMapNavigator constructor as a value the container
        // cannot resolve.
        Container.Bind<TMapNavigator>().AsSingle().WithArguments(31);
        Container.Bind<TBuildingNavigation>().AsSingle();
        // Each BindFactory lists the Create parameters first and the produced type next to last.
        // For example, TMapFactory.Create(int) returns a TMap, and TLocationFactory.Create(TMap,
        // int, bool) returns a TLocation. Each call builds a new object with the container's
        // injections.
        Container.BindFactory<int, TMap, TMapFactory>();
        Container.BindFactory<TMap, int, bool, TLocation, TLocationFactory>();
        Container.BindFactory<int, System.Xml.XmlNode, Post, PostFactory>();
        Container.BindFactory<LitJson.JsonData, MMap, MMapFactory>();
        Container.BindFactory<int, LitJson.JsonData, bool, MLocation, MLocationFactory>();
        // Binds the ITMapViewFactory contract to MapViewViewFactory, which creates a TMapView from
        // an int.
        Container.BindFactoryContract<int, TMapView, ITMapViewFactory, MapViewViewFactory>();
        Container.BindFactory<ZonesController, TMap, int, TFloor, TFloorFactory>();

        // AsTransient gives each injection its own TItem, and the other transient bindings below
        // behave the same way, so those objects are not shared between consumers.
        Container.Bind<TItem>().AsTransient();
        Container.Bind<TItemDevice>().AsTransient();
        Container.Bind<IPosts>().To<Posts>().AsSingle();
        Container.Bind<IUnlocksAll>().To<UnlocksAll>().AsSingle();
        // The path fills Library's configName parameter; the resource manager and the log come
        // from the container.
        Container.Bind<ILibrary>().To<Library>().AsSingle().WithArguments("config/library.json");

        Container.Bind<IMUser>().To<MUser>().AsSingle();
        Container.Bind<TSounds>().AsSingle();
        Container.Bind<SoundController>().AsSingle();
        Container.Bind<ISoundManager>().FromComponentInNewPrefabResource("Sound/SoundManager").AsSingle();
        Container.Bind<StatisticsManagerBriviRio>().AsSingle();
        Container.Bind<mwUtils>().AsSingle();
        Container.Bind<TKitchen>().AsTransient();
        Container.Bind<TPlayer>().AsSingle();
        Container.Bind<TMyPers>().AsTransient();
        Container.Bind<TGuest>().AsTransient();
        Container.Bind<UnlockLocation>().AsTransient();
        Container.Bind<Buy>().AsTransient();
        Container.Bind<StartWindowsStack>().AsSingle();
        Container.Bind<OfferLoader>().AsSingle();
        Container.Bind<TNewShop>().AsTransient();
        Container.Bind<TShopDevice>().AsTransient();
        Container.Bind<ProgressTransfer>().AsSingle();
        Container.Bind<InstallController>().AsSingle();
        // Unity's application messages on the project's object; the game's pause and the reminders (started by Game) follow them.
        Container.Bind<IUnityApplicationDelegate>().To<UnityApplicationDelegate>().FromNewComponentOn(gameObject).AsSingle();
        // NonLazy makes the container create the pause manager when installation completes rather
        // than on first injection, so it exists even if nothing requests it.
        Container.Bind<IApplicationPauseManager>().To<ApplicationPauseManager>().AsSingle().NonLazy();
        Container.Bind<notifications.IPushNotificationManager>().To<notifications.PushNotificationManager>().AsSingle();

        bindCustomizers();
        bindLogSystem();
        bindPurchases();
    }

    private void bindPurchases() {
        // The purchases manager is a component on an instance of the Resources prefab
        // payments/aip. GameEventsManager casts this binding to PurchasesManager to reach
        // onPurchaseSucceeded, so the prefab's component must be a PurchasesManager.
        Container.Bind<IPurchasesManager>().FromComponentInNewPrefabResource("payments/aip").AsSingle();
        Container.Bind<IPurchaseResponsesManager>().To<PurchaseResponsesManager>().AsSingle();

        Container.Bind<IValidationQueue>().To<ValidationQueue>().AsSingle().WithArguments(string.Empty);
        Container.Bind<IValidationQueueProcessor>().To<ValidationQueueProcessor>().AsSingle();

        // These are named bindings: consumers pick a parser by matching id, so each id string,
        // including "subscribtion", must match the injecting side exactly.
        Container.Bind<RewardParser>().WithId("offers").To<OffersRewardParser>().AsSingle();
        Container.Bind<RewardParser>().WithId("actions").To<ActionsRewardParser>().AsSingle();
        Container.Bind<RewardParser>().WithId("game").To<ChestsRewardParser>().AsSingle();
        Container.Bind<RewardParser>().WithId("purchase").To<PurchaseRewardParser>().AsSingle();
        Container.Bind<RewardParser>().WithId("subscribtion").To<SubscriptionRewardParser>().AsSingle();

        // The validator and the sandbox detector are held as Type values and bound through the
        // non-generic To(Type); both are fixed types here.
        var purchaseValidator = typeof(AndroidPurchaseValidator);
        var sandboxDetector = typeof(SandboxDetectorIDFABased);

        Container.Bind<IPurchaseValidator>().To(purchaseValidator).AsSingle();
        Container.Bind<SandboxDetector>().To(sandboxDetector).AsSingle();
    }

    private void bindLogSystem() {
        Container.Bind<LogManager>().FromComponentInNewPrefabResource("logManager").AsSingle();
        // Two transient loggers are told apart by id, each built with its own string argument,
        // logs or resLogs. Each injection of an id gets a new Logger.
        Container.Bind<LogSupport.Logger>().WithId("fullLogsLogger").AsTransient().WithArguments("logs");
        Container.Bind<LogSupport.Logger>().WithId("resLogsLogger").AsTransient().WithArguments("resLogs");

        // On an Android or iPhone player codecType is LogCodecZ; in the editor or on any other
        // platform it is LogCodecText.
        var codecType = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android ? typeof(LogCodecZ) : typeof(LogCodecText);
        Container.Bind<LogCodec>().To(codecType).AsTransient();
        Container.Bind<SendLogController>().To<SendLogController>().AsSingle();
        Container.Bind<IResourcesAccruingController>().To<ResourcesAccruingController>().AsSingle();
    }

    private void bindAdapters() {
        Container.Bind<ISocialNetwork>().To<FacebookAdapter>().AsSingle();
    }

    private void bindLoaders() {
        Container.Bind<IResourceLoader>().To<ResourceLoader>().AsSingle();
        Container.Bind<IBundleLoader>().To<BundleLoader>().AsSingle();
    }

    private void bindCustomizers() {
        Container.Bind<IMainMenuCustomizer>().To<MainMenuCustomizer>().AsSingle();
        Container.Bind<ISecurityGuardCustomizer>().To<SecurityGuardCustomizer>().AsSingle();
        Container.Bind<ICheckItemDeviceId>().To<CheckItemDeviceId>().AsSingle();
        Container.Bind<IGuestCustomizer>().To<TGuestCustomizer>().AsSingle();
        Container.Bind<IKitchenCustomizer>().To<TKitchenCustomizer>().AsSingle();

        Container.Bind<IXmlsAdapter>().To<XmlsAdapter>().AsSingle();
        // ZonesController is transient, so each resolve yields a new TAutobusZonesController;
        // TFloorFactory takes one as its first Create argument.
        Container.Bind<ZonesController>().To<TAutobusZonesController>().AsTransient();
        Container.Bind<IChests>().To<Chests>().AsSingle();

        // ChestFactory.Create(int, XmlNode, JsonData) returns a new Chest on each call.
        Container.BindFactory<int, System.Xml.XmlNode, LitJson.JsonData, Chest, ChestFactory>();
    }
}
