using System;
using System.Linq;
using Engine;
using Engine.Cache;
using Engine.Localization;
using Kitchen;
using LitJson;
using PopupManagers;
using UnityEngine;
using Xmls;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    ///     Windows of the first half of src/Kitchen opened from their ui.json records through the
    ///     window framework as ProjectInstaller binds it.
    /// </summary>
    public class WindowsATests : TestBase
    {
        private readonly DiContainer _container = new DiContainer();
        private readonly IUIManager _uiManager;

        public WindowsATests()
        {
            _container.Bind<ILog>().To<Log>().AsSingle();
            _container.Bind<IResourceLoader>().To<ResourceLoader>().AsSingle();
            _container.Bind<IResourceManager>().To<ResourceManager>().AsSingle().WithArguments("config/resourceManager.json", "Assets/ResourcesForAssetBundles/");
            _container.Bind<IUIView>().FromComponentInNewPrefabResource("UI/UIView").AsSingle();
            _container.Bind<IUIManager>().To<UIManager>().AsSingle();
            _container.Bind<ILanguageSource>().To<LanguageSource>().AsSingle();
            _container.Bind<IFileCache>().To<FileCache>().AsSingle().WithArguments(string.Empty);
            _container.Bind<ILocalization>().To<Localization>().AsSingle().WithArguments("config/");
            _container.Bind<LangsXmlWrapper>().AsSingle();
            _container.Bind<UIBinder>().AsSingle().WithArguments("config/ui.json");
            _container.Resolve<UIBinder>();
            _uiManager = _container.Resolve<IUIManager>();
        }

        public override void Dispose()
        {
            Facebook.Unity.FB.LogOut();
            Facebook.Unity.FB.account = null;
            base.Dispose();
        }

        [Fact]
        public void ForcedUpdateBoxCannotBeClosedAndItsButtonAnswersOk()
        {
            object answer = null;
            var window = _uiManager.showWindow(typeof(TMessageBoxWindow), -1, (sender, result) => answer = result)
                .setData("Update", "A new version is out", "Update");
            ((IMessageBoxModel)window.model).disableClose = true;
            PlayerLoop.Frame();

            var view = (MessageBoxView)window.view;
            var texts = view.GetComponentsInChildren<UnityEngine.UI.Text>().Select(x => x.text).ToList();
            Assert.Contains("A new version is out", texts);
            Assert.False(view.transform.Find("_closeButton").gameObject.activeSelf);

            view.closePressed();
            Assert.Null(answer);
            Assert.Equal(1, _uiManager.openCount);

            view.okPressed();
            Assert.Equal("ok", answer);
            Assert.Equal(0, _uiManager.openCount);
        }

        [Fact]
        public void LanguagePickerChangesTheActiveLanguageAndCloses()
        {
            _container.Resolve<LangsXmlWrapper>().load();
            var languageSource = _container.Resolve<ILanguageSource>();
            languageSource.activeLanguage = "en";
            object answer = null;
            var window = _uiManager.showWindow(typeof(LangsWindow), -1, (sender, result) => answer = result);
            PlayerLoop.Frame();

            var items = window.view.getGameObject().GetComponentsInChildren<LangItemView>().Where(x => x.OnLangClicked != null).ToList();
            Assert.Equal(2, items.Count);
            items.Single(x => x.flags.Single(f => f.name == "ru").enabled).langPressed();

            Assert.Equal("ru", languageSource.activeLanguage);
            Assert.Equal(true, answer);
            Assert.Null(_uiManager.findWindow(typeof(LangsWindow)));
        }

        [Fact]
        public void AgreementIsAskedUntilThePlayerAgrees()
        {
            AgreementPopupWindow.show(_uiManager);
            var window = _uiManager.findWindow(typeof(AgreementPopupWindow));
            Assert.NotNull(window);

            ((AgreementPopupView)window.view).termsPressed();
            Assert.Contains(string.Format(AppConstants.TERMS_LINK, ""), Application.openedUrls);

            ((AgreementPopupView)window.view).agreePressed();
            Assert.Equal(0, _uiManager.openCount);

            AgreementPopupWindow.show(_uiManager);
            Assert.Equal(0, _uiManager.openCount);
        }

        [Theory]
        [InlineData(typeof(TBuyEnergy), typeof(BuyEnergyView))]
        [InlineData(typeof(TBank), typeof(BankView))]
        [InlineData(typeof(BuyItemWindow), typeof(BuyItemView))]
        [InlineData(typeof(TBuyVipStatus), typeof(BuyVipStatusPopupView))]
        [InlineData(typeof(ChestOpenWindow), typeof(ChestOpenView))]
        [InlineData(typeof(TDailyBonusWindow), typeof(DailyBonusView))]
        [InlineData(typeof(FinishLevelWindow), typeof(FinishLevelView))]
        [InlineData(typeof(FailLevelWindow), typeof(FailLevelView))]
        [InlineData(typeof(THintsAfterLooseWindow), typeof(HintsAfterLooseView))]
        [InlineData(typeof(LotteryExchangeWindow), typeof(LotteryExchangeWindowView))]
        [InlineData(typeof(MessageWindow), typeof(MessageWindowView))]
        [InlineData(typeof(GiftWindow), typeof(GiftWindowView))]
        [InlineData(typeof(ErrorPopupWindow), typeof(MessageBoxView))]
        [InlineData(typeof(TFBConnectDiscconectWindow), typeof(MessageBoxView))]
        [InlineData(typeof(TFBLogOutWindow), typeof(MessageBoxView))]
        [InlineData(typeof(BonusElementAnimationWindow), typeof(BonusElementAnimationView))]
        [InlineData(typeof(TInviteFriends), typeof(InviteFriendsPopupView))]
        [InlineData(typeof(FirstOfferPopup), typeof(FirstOfferView))]
        [InlineData(typeof(DevConsolePopupWindow), typeof(DevConsolePopupView))]
        public void EachWindowOfTheJobsOpensFromItsRecord(Type windowType, Type viewType)
        {
            using (var host = boot())
            {
                var ui = host.container.Resolve<IUIManager>();
                var window = ui.showWindow(windowType, -1, null);
                host.frame();

                Assert.IsType(viewType, window.view);
                Assert.Same(window, ui.findWindow(windowType));
                ui.closeWindow(window);
                Assert.Null(ui.findWindow(windowType));
            }
        }

        [Fact]
        public void EnergyRefillSpendsMoneyAndFillsEnergy()
        {
            using (var host = boot())
            {
                var ui = host.container.Resolve<IUIManager>();
                var user = app.Game.instance.user;
                user.money = 100;
                user.energy = 10;
                // Item 999: 1 money per missing unit.
                int price = user.maxEnergy - user.energy;
                var window = ui.showWindow(typeof(TBuyEnergy));
                host.frame();

                ((BuyEnergyView)window.view).buyEnergyPressed();

                Assert.True(host.runUntil(() => user.energy == user.maxEnergy));
                Assert.Equal(100 - price, user.money);
            }
        }

        [Fact]
        public void EnergyRefillShortOfMoneyOpensTheMoneyBank()
        {
            using (var host = boot())
            {
                var ui = host.container.Resolve<IUIManager>();
                var user = app.Game.instance.user;
                user.money = 0;
                user.energy = 10;
                var window = ui.showWindow(typeof(TBuyEnergy));
                host.frame();

                ((BuyEnergyView)window.view).buyEnergyPressed();

                Assert.True(host.runUntil(() => ui.findWindow(typeof(TBank)) != null));
                Assert.False(((BankModel)ui.findWindow(typeof(TBank)).model).gold);
                Assert.Equal(10, user.energy);
            }
        }

        [Fact]
        public void DailyBonusGrantsTheDaysReward()
        {
            using (var host = boot())
            {
                var ui = host.container.Resolve<IUIManager>();
                var user = app.Game.instance.user;
                int gold = user.gold;
                // Group 0 (levels 0-14), day 2: 200 gold.
                var window = ui.showWindow(typeof(TDailyBonusWindow)).setData(JsonMapper.ToObject("{\"d\":2}"));
                host.frame();

                ((DailyBonusView)window.view).receivePressed();

                Assert.Equal(gold + 200, user.gold);
                Assert.Null(ui.findWindow(typeof(TDailyBonusWindow)));
            }
        }

        [Fact]
        public void RateUsShowsAtLevel20And35AndNeverAfterRating()
        {
            _container.Bind<IShowPopupManager>().To<ShowPopupManager>().AsSingle();
            var popups = _container.Resolve<IShowPopupManager>();
            popups.Init(_uiManager, null, null);
            int opened = 0;
            _uiManager.onShowWindow += w => opened += w is TRateUSWindow ? 1 : 0;

            popups.ShowRateUS(19);
            Assert.Equal(0, opened);
            popups.ShowRateUS(20);
            popups.ShowRateUS(21);
            popups.ShowRateUS(20);
            Assert.Equal(1, opened);
            popups.ShowRateUS(35);
            Assert.Equal(2, opened);

            // "Rate" in the prompt stops it for good.
            ((RateUSView)_uiManager.findWindow(typeof(TRateUSWindow)).view).closeForever();
            popups.ShowRateUS(50);
            Assert.Equal(2, opened);
        }

        [Fact]
        public void MessageInboxAcceptsAGift()
        {
            using (var host = boot())
            {
                var ui = host.container.Resolve<IUIManager>();
                // The inbox lists messages only for a signed-in player.
                Facebook.Unity.FB.account = new Facebook.Unity.FacebookUser { id = "1001", first_name = "Ann" };
                host.container.Resolve<Social.ISocialManager>().login(null);
                host.runUntil(() => false, 30);
                var user = app.Game.instance.user;
                int gold = user.gold;
                // Gift type 0: 100 gold.
                user.gifts.Add(JsonMapper.ToObject("{\"i\":\"42\",\"t\":\"0\",\"k\":\"g1\"}"));
                var window = ui.showWindow(typeof(MessageWindow));
                host.frame();

                var item = window.view.getGameObject().transform.Find("_messagesScrollContent").GetComponentInChildren<MessageItemView>();
                item.transform.Find("_blueButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

                Assert.True(host.runUntil(() => user.gifts.Count == 0));
                Assert.Equal(gold + 100, user.gold);
                Assert.Equal("g1", host.server.receivedAt("/g/r")[0].form["k"]);
            }
        }

        [Fact]
        public void DevConsoleCheatsAddGoldMoneyAndKeys()
        {
            using (var host = boot())
            {
                var ui = host.container.Resolve<IUIManager>();
                var user = app.Game.instance.user;
                int gold = user.gold, money = user.money, keys = user.starKeys;
                var window = ui.showWindow(typeof(DevConsolePopupWindow));
                var model = (DevConsolePopupModel)window.model;
                var view = (DevConsolePopupView)window.view;
                model.goldToAdd = 10;
                model.moneyToAdd = 20;
                model.keysToAdd = 3;

                view.addResource("gold");
                view.addResource("money");
                view.addResource("keys");

                Assert.Equal(new[] { gold + 10, money + 20, keys + 3 }, new[] { user.gold, user.money, user.starKeys });
                Assert.Equal(gold + 10, Server.LocalServer.instance.user.getGold());
            }
        }

        [Fact]
        public void FinishWindowsNextMovesToTheNextLevel()
        {
            // At level 10 a won level shows the result screen.
            JsonData player = JsonMapper.ToObject(Server.DefaultContants.DEFAULT_AI);
            player["response"]["p"]["m"] = JsonMapper.ToObject("[" + string.Join(",", Enumerable.Repeat("{\"g\":15,\"s\":1}", 10)) + "]");
            player["response"]["p"]["c"] = 10;
            // The devices level 10 needs.
            foreach (var id in new[] { "104", "107", "10050", "20007" })
            {
                player["response"]["i"][id] = JsonMapper.ToObject("{\"c\":1}");
            }
            PlayerPrefs.SetString(LocalDataManager.AI_KEY, player.ToJson());
            PlayerPrefs.SetInt("tutorialStatus", 0);
            // A level's progress is static: one left by an earlier test is not this level's start.
            kitchenLib.TKitchen.progress = null;
            using (var host = new GameHost(_folder))
            {
                var ui = host.container.Resolve<IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TStartScreenWindow)) != null && host.container.Resolve<mapLib.TMapNavigator>().currentMap != null));
                var map = host.container.Resolve<mapLib.TMapNavigator>().currentMap;
                app.Game.instance.startGame(map, map.getLevel(10));
                Assert.True(host.runUntil(() => ui.findWindow(typeof(StartLevelWindow)) != null));
                ((StartLevelModel)ui.findWindow(typeof(StartLevelWindow)).model).play(new System.Xml.XmlNode[0], new System.Xml.XmlNode[0]);
                Assert.True(host.runUntil(() => kitchenLib.TKitchen.instance != null && kitchenLib.TKitchen.progress != null));
                kitchenLib.TKitchen.instance.CheatLevelWin();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(FinishLevelWindow)) != null));
                host.frame();

                ((FinishLevelView)ui.findWindow(typeof(FinishLevelWindow)).view).nextPressed();

                Assert.True(host.runUntil(() => ui.findWindow(typeof(FinishLevelWindow)) == null && mapLib.TMap.startLevel == 11));
            }
        }

        private GameHost boot()
        {
            var host = new GameHost(_folder);
            var ui = host.container.Resolve<IUIManager>();
            Assert.True(host.runUntil(() => ui.findWindow(typeof(TComicsWindow)) != null));
            ui.closeWindow(ui.findWindow(typeof(TComicsWindow)));
            return host;
        }
    }
}
