using System;
using System.Linq;
using Engine;
using Engine.Cache;
using Engine.Localization;
using Engine.Time;
using Kitchen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    ///     Windows of the second half of src/Kitchen opened from their ui.json records through the
    ///     window framework as ProjectInstaller binds it, or in the started game.
    /// </summary>
    public class WindowsBTests : TestBase
    {
        private DiContainer _container;
        private IUIManager _uiManager;

        /// <summary>The window framework alone, as ProjectInstaller binds it, for windows that need no game.</summary>
        private void framework()
        {
            _container = GameHost.installProject();
            _container.Resolve<UIBinder>();
            _container.Resolve<ILanguageSource>().activeLanguage = "en";
            _uiManager = _container.Resolve<IUIManager>();
        }

        [Fact]
        public void UpdateCountdownShowsTheTimeLeftAndClosesAtZero()
        {
            framework();
            var timers = _container.Resolve<ITimersManager>();
            var window = _uiManager.showWindow(typeof(WarningUpdateWindow), -1);
            ((WarningUpdateModel)window.model).seconds = 62;
            PlayerLoop.Frame();
            var text = ((TWarningUpdateView)window.view).timerTextField;
            Assert.Equal("1:02", text.text);

            for (int i = 0; i < 62; i++)
            {
                PlayerLoop.Advance(1);
                timers.update();
            }
            Assert.Equal("0:01", text.text);
            Assert.NotNull(_uiManager.findWindow(typeof(WarningUpdateWindow)));

            PlayerLoop.Advance(1);
            timers.update();
            Assert.Equal("0:00", text.text);
            Assert.Null(_uiManager.findWindow(typeof(WarningUpdateWindow)));
        }

        [Fact]
        public void PurchaseResultShowsTheOutcomeAndAnswersOk()
        {
            framework();
            object answer = null;
            var window = _uiManager.showWindow(typeof(PurchaseResultWindow), -1, (sender, result) => answer = result).setData(true);
            PlayerLoop.Frame();

            var texts = window.view.getGameObject().GetComponentsInChildren<Text>().Select(x => x.text).ToList();
            Assert.Contains("Purchase complete", texts);
            Assert.Contains("Next", texts);

            ((MessageBoxView)window.view).okPressed();
            Assert.Equal("ok", answer);
            Assert.Equal(0, _uiManager.openCount);
        }

        private GameHost _host;
        private IUIManager _ui;

        public override void Dispose()
        {
            _host?.Dispose();
            base.Dispose();
        }

        /// <summary>Starts the game (the comic marked seen) and runs until the start screen is open.</summary>
        private void boot()
        {
            PlayerPrefs.SetInt(app.PlayerPrefsConstants.COMICS_PREFS_KEY, 1);
            Application.temporaryCachePath = _folder;
            _host = new GameHost(_folder);
            _ui = _host.container.Resolve<IUIManager>();
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(TStartScreenWindow)) != null));
        }

        private Window open(Type windowType, params object[] data)
        {
            var window = _ui.showWindow(windowType, -1);
            if (data.Length > 0)
            {
                window.setData(data);
            }
            _host.frame();
            return window;
        }

        /// <summary>
        /// Each window of the second half's jobs that no other test here opens comes up in the started game from its
        /// record, with the data its openers give, and closes, with no error logged (the friend picker with no
        /// friends loaded, as before a login).
        /// </summary>
        [Fact]
        public void JobWindowsOpenFromTheirRecords()
        {
            boot();
            var windows = new (Type type, object[] data)[]
            {
                (typeof(TAllFriendsListWindow), new object[] { "energy", string.Empty }), (typeof(TSaveProgress), new object[0]),
                (typeof(TFirstFBConnectWindow), new object[0]), (typeof(THappyBirthdayWindow), new object[0]), (typeof(TTournamentInfo), new object[0]),
                (typeof(TTournamentReward), new object[] { 3 }), (typeof(TViralQuest), new object[0]), (typeof(TUseVipStatus), new object[0]),
            };
            Assert.Empty(errorsLoggedBy(() =>
            {
                foreach (var (type, data) in windows)
                {
                    var window = open(type, data);
                    Assert.True(window.view.getGameObject().activeInHierarchy, type.Name);
                    _ui.closeWindow(window.model);
                    Assert.Null(_ui.findWindow(type));
                }
            }));
        }

        /// <summary>Sound switched off in settings is off in TSounds and PlayerPrefs, and stays off in the window after a restart.</summary>
        [Fact]
        public void SettingsKeepSoundOff()
        {
            boot();
            var view = (SettingsWindowView)open(typeof(SettingsWindow)).view;
            Assert.True(view.soundToggle.isOn);
            view.soundToggle.isOn = false;
            view.closePressed();
            Assert.Null(_ui.findWindow(typeof(SettingsWindow)));
            Assert.False(_host.container.Resolve<utils.TSounds>().soundsOn);
            Assert.Equal(0, PlayerPrefs.GetInt("soundsOn", 1));

            _host.Dispose();
            PlayerLoop.Reset();
            boot();
            view = (SettingsWindowView)open(typeof(SettingsWindow)).view;
            Assert.False(view.soundToggle.isOn);
            Assert.True(view.musicToggle.isOn);
        }

        /// <summary>The language picker opened from settings changes the active language, and both windows close.</summary>
        [Fact]
        public void LanguagePickerFromSettingsChangesTheLanguage()
        {
            boot();
            var languages = _host.container.Resolve<ILanguageSource>();
            var before = languages.activeLanguage;
            ((SettingsWindowView)open(typeof(SettingsWindow)).view).chooseLangPressed();
            _host.frame();
            var picker = _ui.findWindow(typeof(LangsWindow));
            var other = picker.view.getGameObject().GetComponentsInChildren<LangItemView>()
                .First(x => x.OnLangClicked != null && x.flags.Single(f => f.enabled).name != before);
            var chosen = other.flags.Single(f => f.enabled).name;
            other.langPressed();

            Assert.Equal(chosen, languages.activeLanguage);
            Assert.Null(_ui.findWindow(typeof(LangsWindow)));
            Assert.Null(_ui.findWindow(typeof(SettingsWindow)));
        }

        /// <summary>With the fish collected (or more), exchange sends the exchange to the server, ends the collection and opens the scratch card.</summary>
        [Theory]
        [InlineData(10)]
        [InlineData(12)]
        public void LotteryExchangeSpendsTheFish(int fish)
        {
            boot();
            var lottery = app.Game.instance.user.lotteryModel;
            lottery.setData(LitJson.JsonMapper.ToObject("{\"i\":1,\"s\":0,\"at\":600,\"ls\":0,\"le\":100,\"ne\":10,\"c\":" + fish + "}"));
            Assert.True(lottery.needExchange);

            ((LotteryExchangeWindowView)open(typeof(LotteryExchangeWindow)).view).onExchangeClick();
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(LotteryWindow)) != null));
            Assert.Single(_host.server.receivedAt("/l/a"));
            Assert.False(lottery.needExchange);
            Assert.Null(_ui.findWindow(typeof(LotteryExchangeWindow)));

            // The scratch card: a cell asks the server for the factor and all nine cells show a value.
            _host.frame();
            var card = (LotteryWindowView)_ui.findWindow(typeof(LotteryWindow)).view;
            var cells = card.GetComponentsInChildren<LotteryTicketCell>(true);
            cells[4].onCellClick();
            Assert.True(_host.runUntil(() => cells.All(c => c.rewardTF.text != "")));
            Assert.Equal("1", cells[4].rewardTF.text);
            card.GetComponentInChildren<LotteryTicket>(true).clearAnimation();
            card.onTakeClick();
            Assert.NotNull(_ui.findWindow(typeof(TBank)));
            Assert.Null(_ui.findWindow(typeof(LotteryWindow)));
        }

        /// <summary>The community link opens the group page and closes settings once (a second close of a closed window throws).</summary>
        [Fact]
        public void SettingsCommunityOpensTheGroupAndClosesOnce()
        {
            boot();
            ((SettingsWindowView)open(typeof(SettingsWindow)).view).communityPressed();
            Assert.EndsWith("/group", Application.openedUrls.Single());
            Assert.Null(_ui.findWindow(typeof(SettingsWindow)));
        }

        /// <summary>The VIP offer's buy closes it and asks the store for the subscription, which ends unpaid: no VIP, the failure message.</summary>
        [Fact]
        public void VipOfferBuyEndsUnpaid()
        {
            boot();
            var purchases = _host.container.Resolve<Purchases.IPurchasesManager>();
            Assert.True(_host.runUntil(() => purchases.GetProduct("kitchen.vip") != null));
            var failed = new System.Collections.Generic.List<string>();
            purchases.onPurchaseFailed.AddListener((id, reason) => failed.Add(id));

            ((BuyVipStatusPopupView)open(typeof(TBuyVipStatus)).view).buyButtonPressed();
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(PurchaseResultWindow)) != null));
            Assert.Equal(new[] { "kitchen.vip" }, failed);
            Assert.Null(_ui.findWindow(typeof(TBuyVipStatus)));
            Assert.Null(_ui.findWindow(typeof(TUseVipStatus)));
            Assert.False(app.Game.instance.user.isVipActiveNow);
        }
    }
}
