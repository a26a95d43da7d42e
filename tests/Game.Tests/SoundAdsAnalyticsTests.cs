using System.Collections.Generic;
using advertising;
using analytics;
using DarkTonic.MasterAudio;
using Engine;
using Engine.Cache;
using Engine.DataUpdater;
using Engine.Guid;
using Engine.Localization;
using Engine.Net;
using Engine.Time;
using GameServerStandIn;
using Kitchen;
using Models;
using Net;
using Server;
using sound;
using UnityEngine;
using utils;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    ///     Sound settings, the install report and the push reminders, built as ProjectInstaller binds
    ///     them (the rewarded ads and the analytics events wait for the game's cycle).
    /// </summary>
    public class SoundAdsAnalyticsTests : TestBase
    {
        private const int MAX_FRAMES = 600;

        public SoundAdsAnalyticsTests()
        {
            MasterAudio.played.Clear();
            MasterAudio.PlaylistsMuted = false;
            MasterAudio.MixerMuted = false;
            NotificationController.scheduled.Clear();
        }

        /// <summary>
        ///     A start of the game: TSounds over the Sound/SoundManager prefab, as ProjectInstaller binds them.
        /// </summary>
        private static TSounds startSounds()
        {
            var container = new DiContainer();
            container.Bind<ISoundManager>().FromComponentInNewPrefabResource("Sound/SoundManager").AsSingle();
            container.Bind<TSounds>().AsSingle();
            return container.Resolve<TSounds>();
        }

        [Fact]
        public void MusicOffIsKeptAndMutesTheMusicAtTheNextStart()
        {
            startSounds().musicOn = false;
            Assert.True(MasterAudio.PlaylistsMuted);

            MasterAudio.PlaylistsMuted = false;
            var sounds = startSounds();
            sounds.UpdateAudioPreferences();

            Assert.False(sounds.musicOn);
            Assert.True(MasterAudio.PlaylistsMuted);
            Assert.False(MasterAudio.MixerMuted);
        }

        [Fact]
        public void SoundsOffPlayNothingUntilSwitchedOn()
        {
            var sounds = startSounds();
            sounds.soundsOn = false;
            sounds.PlaySound(SoundConstants.BTN_CLICK);
            Assert.Empty(MasterAudio.played);

            sounds.soundsOn = true;
            sounds.PlaySound(SoundConstants.BUY, 1);
            Assert.Equal(new[] { SoundConstants.BUY, SoundConstants.BUY }, MasterAudio.played);
        }

        [Fact]
        public void InstallReportIsSentOncePerDevice()
        {
            using (var server = GameServer.start(Resources.rootPath))
            {
                PlayerPrefs.SetString(LocalDataManager.FV_KEY, server.issueFlashVars());
                PlayerPrefs.SetInt(AppConstants.INSTALL_TIME, 1700000000);
                var container = networkContainer();
                var facade = connect(container);

                send(container, facade);
                var report = Assert.Single(server.receivedAt(GameServer.INSTALLS_PATH));
                Assert.Equal("1700000000", report.form["timeOpenGame"]);
                Assert.Equal(Application.version, report.form["appVersion"]);
                Assert.Equal("en", report.form["lang"]);
                Assert.Equal(SystemInfo.deviceUniqueIdentifier, report.form["idfa"]);

                // The next start of the same device sends nothing.
                container.Resolve<InstallController>().tryToSendData(facade);
                PlayerLoop.Frames(30);
                Assert.Single(server.receivedAt(GameServer.INSTALLS_PATH));
            }
        }

        [Fact]
        public void InstallReportOfAnOfflineStartIsSentAtTheNextOnlineStart()
        {
            using (var server = GameServer.start(Resources.rootPath))
            {
                PlayerPrefs.SetString(LocalDataManager.FV_KEY, server.issueFlashVars());
                var container = networkContainer();
                var facade = connect(container);

                Application.internetReachability = NetworkReachability.NotReachable;
                try
                {
                    container.Resolve<InstallController>().tryToSendData(facade);
                    PlayerLoop.Frames(30);
                    Assert.Empty(server.receivedAt(GameServer.INSTALLS_PATH));
                }
                finally
                {
                    Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                }

                send(container, facade);
                Assert.Single(server.receivedAt(GameServer.INSTALLS_PATH));
            }
        }

        [Fact]
        public void RemindersAreScheduledAtOneThreeAndSevenDays()
        {
            using (var host = new GameHost(_folder))
            {
                var ui = host.container.Resolve<IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TStartScreenWindow)) != null));
                var localization = host.container.Resolve<ILocalization>();

                // The game goes to the background.
                PlayerLoop.PauseApplication(true);

                Assert.Equal(new[] { 1, 2, 3 }, NotificationController.scheduled.Keys);
                Assert.Equal(86400000L, NotificationController.scheduled[1].delayMs);
                Assert.Equal(3 * 86400000L, NotificationController.scheduled[2].delayMs);
                Assert.Equal(7 * 86400000L, NotificationController.scheduled[3].delayMs);
                Assert.Equal(localization["GAME_TITLE"], NotificationController.scheduled[1].title);
                Assert.Contains(NotificationController.scheduled[3].message,
                    new[] { localization["PUSH_SEVEN_DAYS_LEFT_DESC_1"], localization["PUSH_SEVEN_DAYS_LEFT_DESC_2"] });

                // Back in front, the reminders are cleared.
                PlayerLoop.PauseApplication(false);
                Assert.Empty(NotificationController.scheduled);
            }
        }

        private static DiContainer networkContainer()
        {
            var container = new DiContainer();
            container.Bind<ITime>().To<Engine.Time.Time>().AsSingle();
            container.Bind<IUserGuidProvider>().To<UserGuidProvider>().AsSingle();
            container.Bind<FlashVars>().AsSingle();
            container.Bind<ICoroutineHost>().To<CoroutineHost>().FromNewComponentOn(new GameObject("project")).AsSingle();
            container.Bind<ILog>().To<Log>().AsSingle();
            container.Bind<IResourceManager>().To<ResourceManager>().AsSingle().WithArguments("config/resourceManager.json", "");
            container.Bind<IResourceLoader>().To<ResourceLoader>().AsSingle();
            container.Bind<IFileCache>().To<FileCache>().AsSingle().WithArguments(string.Empty);
            container.Bind<IDataUpdater>().To<DataUpdater>().AsSingle().WithArguments("config/updatableFiles.json");
            container.Bind<IURLRequestExecutor>().To<URLRequestExecutor>().AsSingle().WithArguments(true);
            container.Bind<IHTTPService>().To<HTTPService>().AsSingle();
            container.Bind<IServerFacade>().To<ServerFacade>().AsSingle();
            container.Bind<LogSupport.LogManager>().FromComponentInNewPrefabResource("logManager").AsSingle();
            container.Bind<LogSupport.LogCodec>().To<LogSupport.LogCodecText>().AsTransient();
            container.Bind<LogSupport.SendLogController>().AsSingle();
            container.Bind<LogSupport.Logger>().WithId("fullLogsLogger").AsTransient().WithArguments("logs");
            container.Bind<ILocalServer>().To<LocalServer>().AsSingle();
            container.Bind<IAdvertisingIdentifierProvider>().To<AdvertisingIdentifierProvider>().AsSingle();
            container.Bind<InstallController>().AsSingle();
            return container;
        }

        /// <summary>
        ///     What Game does before the report: the server addresses from the flash vars, the data
        ///     update, and the log and install addresses of its settings.
        /// </summary>
        private static IServerFacade connect(DiContainer container)
        {
            var flashVars = container.Resolve<FlashVars>();
            var facade = container.Resolve<IServerFacade>();
            var dataUpdater = container.Resolve<IDataUpdater>();
            dataUpdater.setServerUrl(flashVars.getVar(FlashVars.STAT_URL).ToString());
            var update = dataUpdater.update();
            Assert.True(PlayerLoop.RunUntil(() => update.isDone, MAX_FRAMES));
            Assert.Null(update.error);
            facade.updateUrls(dataUpdater.logsUrl, dataUpdater.installsUrl);
            return facade;
        }

        private static void send(DiContainer container, IServerFacade facade)
        {
            container.Resolve<InstallController>().tryToSendData(facade);
            Assert.True(PlayerLoop.RunUntil(() => PlayerPrefs.HasKey("IS_DATA_SENT_SUCCESFULLY"), MAX_FRAMES));
        }
    }

    /// <summary>
    ///     Rewarded ads and the analytics events in the running game (GameHost).
    /// </summary>
    public class SoundAdsAnalyticsGameTests : TestBase
    {
        private static GameHost start(string folder)
        {
            var host = new GameHost(folder);
            var ui = host.container.Resolve<IUIManager>();
            Assert.True(host.runUntil(() => ui.findWindow(typeof(TStartScreenWindow)) != null
                || ui.findWindow(typeof(TComicsWindow)) != null));
            return host;
        }

        [Fact]
        public void RewardedAdShownAndFinishedOpensTheRewardPopupWithTheAdsXmlRewardUpToItsLimit()
        {
            DevToDev.Analytics.events.Clear();
            using (var host = start(_folder))
            {
                var ads = MonetizedAdsController.instance;
                var user = app.Game.instance.user;
                var ui = host.container.Resolve<IUIManager>();
                Assert.False(ads.isAvailable("level_complete"));
                ((MUser)user).level = 3;
                // The limits' period starts at the server's time, asked 5 s after the start.
                Assert.True(host.runUntil(() => host.server.receivedAt(ServerFacade.SERVER_TIME).Count > 0));
                host.runUntil(() => false, 30);
                for (int view = 1; view <= 5; view++)
                {
                    Assert.False(ads.isLimited("level_complete"));
                    IronSource.Agent.makeRewardedVideoAvailable();
                    Assert.True(ads.isAvailable("level_complete"));
                    ads.showIncentivizedAd("level_complete");
                    Assert.Null(ui.findWindow(typeof(ChiefRewardPopup)));
                    IronSource.Agent.finishRewardedVideo();
                    host.runUntil(() => ui.findWindow(typeof(ChiefRewardPopup)) != null, 100);

                    var model = (ChiefRewardPopupModel)ui.findWindow(typeof(ChiefRewardPopup)).model;
                    Assert.Equal(1, model.reward.rewardItems["money"]);
                    int money = user.money;
                    model.close();
                    Assert.Equal(money + 1, user.money);
                }
                Assert.True(ads.isLimited("level_complete"));
                Assert.True(ads.GetTimeLeft("level_complete") > 0);
                Assert.Contains("CustomEvent Ads_Type_4 ads_reward=1", DevToDev.Analytics.events);
            }
        }

        [Fact]
        public void ALevelWinSendsTheProgressionEventOnce()
        {
            AppsFlyer.events.Clear();
            using (var host = start(_folder))
            {
                var facade = host.container.Resolve<IServerFacade>();
                facade.levelComplete(_ => { }, _ => { }, "2", 100, false, "", false, "", 0, 0);
                Assert.DoesNotContain(AppsFlyer.events, e => e.Key == "af_level_achieved");

                facade.levelComplete(_ => { }, _ => { }, "2", 100, true, "", false, "", 0, 0);
                facade.levelComplete(_ => { }, _ => { }, "2", 100, true, "", false, "", 0, 0);
                Assert.Single(AppsFlyer.events, e => e.Key == "af_level_achieved");
            }
        }
    }
}
