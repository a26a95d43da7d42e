/*
 * Tests windows in two setups. The constructor builds a bare project container, resolves UIBinder
 * and keeps the UI manager; the forced-update box, language picker, agreement and rate-us tests
 * use it without starting the game. The other tests start a full GameHost through boot, play or
 * playLevelTen and resolve services from that host's container. Player data is written to
 * PlayerPrefs before the host is built, so the started game and its local server read it. Some
 * helpers leave static state behind: pressMessage and the connect test set
 * Facebook.Unity.FB.account, and playLevelTen clears the static kitchen progress before it starts.
 */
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
        /// <summary>
        /// The container from GameHost.installProject, built once per test. Tests that start a
        /// GameHost use the host's own container instead, so services resolved there are not these.
        /// </summary>
        private readonly DiContainer _container;
        private readonly IUIManager _uiManager;

        /// <summary>
        /// Only the constructor fills the two fields that the tests without a running game share.
        /// </summary>
        public WindowsATests()
        {
            _container = GameHost.installProject();
            // The resolved UIBinder is discarded, so the call is kept only for what constructing
            // it does.
            _container.Resolve<UIBinder>();
            _uiManager = _container.Resolve<IUIManager>();
        }

        /// <summary>
        /// FB.account is static. Clearing it and logging out keeps a sign-in from pressMessage or
        /// the connect tests out of later tests; base.Dispose then resets the frame loop and
        /// deletes the test's folder.
        /// </summary>
        public override void Dispose()
        {
            Facebook.Unity.FB.LogOut();
            Facebook.Unity.FB.account = null;
            base.Dispose();
        }

        /// <summary>
        /// disableClose is set on the model before the first frame. The close button is then
        /// inactive and closePressed neither answers nor closes: openCount stays 1. Only okPressed
        /// answers "ok" and brings openCount to 0.
        /// </summary>
        [Fact]
        public void ForcedUpdateBoxCannotBeClosedAndItsButtonAnswersOk()
        {
            object answer = null;
            var window = _uiManager.showWindow(typeof(TMessageBoxWindow), -1, (sender, result) => answer = result)
                .setData("Update", "A new version is out", "Update");
            ((IMessageBoxModel)window.model).disableClose = true;
            // One frame lets the view take the model's text and close setting before its children
            // are read.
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
            // The language list is loaded first so the picker has languages to list.
            _container.Resolve<LangsXmlWrapper>().load();
            var languageSource = _container.Resolve<ILanguageSource>();
            languageSource.activeLanguage = "en";
            object answer = null;
            var window = _uiManager.showWindow(typeof(LangsWindow), -1, (sender, result) => answer = result);
            PlayerLoop.Frame();

            // Only items with a click handler count as choices; exactly two must exist. The one
            // showing an enabled "ru" flag is pressed.
            var items = window.view.getGameObject().GetComponentsInChildren<LangItemView>().Where(x => x.OnLangClicked != null).ToList();
            Assert.Equal(2, items.Count);
            items.Single(x => x.flags.Single(f => f.name == "ru").enabled).langPressed();

            // Pressing it sets the active language from "en" to "ru", answers true and closes the
            // picker.
            Assert.Equal("ru", languageSource.activeLanguage);
            Assert.Equal(true, answer);
            Assert.Null(_uiManager.findWindow(typeof(LangsWindow)));
        }

        [Fact]
        public void AgreementIsAskedUntilThePlayerAgrees()
        {
            // show opens the prompt while the player has not agreed.
            AgreementPopupWindow.show(_uiManager);
            var window = _uiManager.findWindow(typeof(AgreementPopupWindow));
            Assert.NotNull(window);

            ((AgreementPopupView)window.view).termsPressed();
            // The terms button opens TERMS_LINK formatted with an empty argument. The test finds
            // it in Application.openedUrls, which TestBase clears before each test.
            Assert.Contains(string.Format(AppConstants.TERMS_LINK, ""), Application.openedUrls);

            ((AgreementPopupView)window.view).agreePressed();
            // Agreeing closes the prompt, and a second show after that opens nothing: openCount
            // stays 0.
            Assert.Equal(0, _uiManager.openCount);

            AgreementPopupWindow.show(_uiManager);
            Assert.Equal(0, _uiManager.openCount);
        }

        /// <summary>
        /// Each row pairs a window type with the view class its record must produce; several
        /// windows share MessageBoxView.
        /// </summary>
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
            // Each case starts a full game because some windows need its services; boot closes the
            // comic so no other window is open.
            using (var host = boot())
            {
                var ui = host.container.Resolve<IUIManager>();
                // Window shown with -1 and no callback, as the other plain opens in this file do.
                var window = ui.showWindow(windowType, -1, null);
                host.frame();

                Assert.IsType(viewType, window.view);
                // findWindow must return the same instance that showWindow gave, and nothing once
                // closeWindow has run.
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
                // The local server's saved record. Money and energy are set on both sides because
                // the refill is priced and charged by the server, and the client's values are then
                // checked against it.
                var saved = Server.LocalServer.instance.user;
                user.money = 20;
                saved.setMoney(20);
                // 3 missing (47/50) on both sides; item 999: 1 money per missing unit.
                user.energy = user.maxEnergy - 3;
                saved.setEnergy(user.energy);
                // Energy time is set to the server's clock so no time-based restore shrinks the 3
                // missing units before pricing.
                saved.setEnergyTime(Server.LocalServer.instance.unixTime);
                var window = ui.showWindow(typeof(TBuyEnergy));
                host.frame();
                // With 3 units missing the price is 3. After buying, money is 20 − 3 = 17 in both
                // the client and the saved record.
                Assert.Equal("3", ((BuyEnergyView)window.view).buyPrice.text);
                // Text shown when the player is not signed in.
                Assert.Equal("Connect to Facebook to ask your friends for energy.", ((BuyEnergyView)window.view).askEnergyDescription.text);

                ((BuyEnergyView)window.view).buyEnergyPressed();

                // The refill arrives through the server reply, so frames are run until energy
                // reaches maxEnergy.
                Assert.True(host.runUntil(() => user.energy == user.maxEnergy));
                Assert.Equal(17, user.money);
                Assert.Equal(17, saved.getMoney());
                Assert.Equal(user.maxEnergy, saved.getEnergy());
            }
        }

        [Fact]
        public void EnergyRefillShortOfMoneyOpensTheMoneyBank()
        {
            using (var host = boot())
            {
                var ui = host.container.Resolve<IUIManager>();
                var user = app.Game.instance.user;
                // Only the client user is changed here. With 0 money, any positive price is
                // unaffordable.
                user.money = 0;
                user.energy = 10;
                // Spent just now: no refill is due.
                ((Models.MUser)user).energyTime = new Engine.Time.Time().unixTimeStamp();
                var window = ui.showWindow(typeof(TBuyEnergy));
                host.frame();

                ((BuyEnergyView)window.view).buyEnergyPressed();

                // Being short of money opens the bank, and its model's gold flag is false, so it
                // is the money bank. The purchase does not run: energy stays at 10.
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TBank)) != null));
                Assert.False(((BankModel)ui.findWindow(typeof(TBank)).model).gold);
                Assert.Equal(10, user.energy);
            }
        }

        [Fact]
        public void DailyBonusGrantsTheDaysReward()
        {
            // Not signed in; the stored reply offers day 2 of group 0: 200 gold.
            JsonData player = JsonMapper.ToObject(Server.DefaultContants.DEFAULT_AI);
            // "da" with d 2 in the stored authorize reply selects the offered day.
            player["response"]["da"] = JsonMapper.ToObject("{\"d\":2}");
            PlayerPrefs.SetString(LocalDataManager.AI_KEY, player.ToJson());
            // The agreement is marked accepted so its prompt does not come before the daily bonus.
            PlayerPrefs.SetInt(AgreementPopupModel.AGREED_KEY, 1);
            PlayerPrefs.SetInt("tutorialStatus", 0);
            // The host is taken out through the lambda because errorsLoggedBy returns only the
            // list of logged errors.
            GameHost started = null;
            // Each day shows its item's picture.
            Assert.Empty(errorsLoggedBy(() => started = play()));
            using (var host = started)
            {
                var ui = host.container.Resolve<IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TDailyBonusWindow)) != null));
                host.frame();

                ((DailyBonusView)ui.findWindow(typeof(TDailyBonusWindow)).view).receivePressed();

                // The default 2200 gold plus the day's 200 gives 2400, in both the client and the
                // local server's record.
                Assert.Equal(2200 + 200, app.Game.instance.user.gold);
                Assert.Equal(2200 + 200, Server.LocalServer.instance.user.getGold());
                Assert.Null(ui.findWindow(typeof(TDailyBonusWindow)));
            }
            // A second start the same day offers nothing; the player keeps what the window showed.
            using (var host = play())
            {
                // The condition never holds, so this only runs frames up to the limit, giving the
                // window time to open; the result is ignored.
                host.runUntil(() => false, 60);
                Assert.Null(host.container.Resolve<IUIManager>().findWindow(typeof(TDailyBonusWindow)));
                Assert.Equal(2200 + 200, app.Game.instance.user.gold);
            }
            // The next day (the receive a day earlier) offers again.
            player = JsonMapper.ToObject(PlayerPrefs.GetString(LocalDataManager.AI_KEY));
            // The record is read back from PlayerPrefs because it now holds the first receive. Its
            // "drt" moves back 86400 seconds, one day, so the third start sees a receive from
            // yesterday.
            player["response"]["u"]["drt"] = (int)player["response"]["u"]["drt"] - 86400;
            PlayerPrefs.SetString(LocalDataManager.AI_KEY, player.ToJson());
            using (var host = play())
            {
                var ui = host.container.Resolve<IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TDailyBonusWindow)) != null));
            }
        }

        [Fact]
        public void RateUsShowsAtLevel20And35AndNeverAfterRating()
        {
            // PopupManager from the bare container, given only the UI manager; the two other
            // arguments are null.
            var popups = _container.Resolve<IShowPopupManager>();
            popups.Init(_uiManager, null, null);
            int opened = 0;
            // Counts each TRateUSWindow that the UI manager shows.
            _uiManager.onShowWindow += w => opened += w is TRateUSWindow ? 1 : 0;

            // Level 19 shows nothing. 20 shows the prompt once, and neither 21 nor a repeated 20
            // shows it again, so the count is 1. 35 brings it to 2.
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
            // After closeForever, even level 50 opens nothing.
            popups.ShowRateUS(50);
            Assert.Equal(2, opened);
        }

        [Fact]
        public void MessageInboxAcceptsAGift()
        {
            using (var host = boot())
            {
                var user = app.Game.instance.user;
                int gold = user.gold;
                // Gift type 0: 100 gold. Each row shows its gift's picture.
                Assert.Empty(errorsLoggedBy(() => pressMessage(host, () =>
                {
                    // The gift row is added inside pressMessage, after the sign-in and before the
                    // inbox opens, so the inbox lists it.
                    user.gifts.Add(JsonMapper.ToObject("{\"i\":\"42\",\"t\":\"0\",\"k\":\"g1\"}"));
                    // Energy asks from Bob and Eve.
                    user.friendsWhoAreAskingForEnergy.Add(new JsonData("bob"));
                    user.friendsWhoAreAskingForEnergy.Add(new JsonData("eve"));
                })));

                // Accepting goes through the server: frames run until the gift list is empty. The
                // request to /g/r must carry the gift's "k" value.
                Assert.True(host.runUntil(() => user.gifts.Count == 0));
                Assert.Equal(gold + 100, user.gold);
                Assert.Equal("g1", host.server.receivedAt("/g/r")[0].form["k"]);

                // Helping Eve answers Eve and removes her ask, not Bob's.
                var inbox = host.container.Resolve<IUIManager>().findWindow(typeof(MessageWindow)).view.getGameObject();
                // The row is chosen by the id of the friend asking, so only Eve's ask is answered.
                inbox.GetComponentsInChildren<MessageItemView>().First(i => i.id == "eve").transform.Find("_blueButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Assert.True(host.runUntil(() => user.friendsWhoAreAskingForEnergy.Count == 1));
                // The /p/r request names Eve, and Bob's ask is the one left.
                Assert.Equal("eve", host.server.receivedAt("/p/r")[0].form["i"]);
                Assert.Equal("bob", (string)user.friendsWhoAreAskingForEnergy[0]);
            }
        }

        [Fact]
        public void AnUnlockHelpersMessageFillsOneFreeSlot()
        {
            using (var host = boot())
            {
                var user = app.Game.instance.user;
                // Two gates with free slots, in the player and in the saved record; Bob helped.
                const string gates = "[{\"14\":[1,1,0]},{\"18\":[0,0,0]}]";
                pressMessage(host, () =>
                {
                    // The server's record and the client get the same gates, so the filled slot
                    // can be compared on both sides.
                    Server.LocalServer.instance.user.setUnlockLevels(JsonMapper.ToObject(gates));
                    user.unlocks = utils.JsonDataAdapter.toArray(JsonMapper.ToObject(gates));
                    user.unlocksHelpers.Add(new JsonData("555002"));
                });

                // Frames run until gate 14's free slot is filled.
                Assert.True(host.runUntil(() => user.unlocks[0]["14"][2].ToString() != "0"));
                // The client holds the helper id as a string. Gate 18 keeps its zeros, so only one
                // slot is filled.
                Assert.Equal("{\"14\":[1,1,\"555002\"]}{\"18\":[0,0,0]}", user.unlocks[0].ToJson() + user.unlocks[1].ToJson());
                // The server's record holds the same id as a number.
                Assert.Equal("[{\"14\":[1,1,555002]},{\"18\":[0,0,0]}]", ((JsonData)Server.LocalServer.instance.user.getUnlockLevels()).ToJson());
            }
        }

        [Fact]
        public void TournamentRewardMessageShowsTheRewardAndGetCreditsIt()
        {
            using (var host = boot())
            {
                var ui = host.container.Resolve<IUIManager>();
                var user = app.Game.instance.user;
                int gold = user.gold, keys = user.starKeys, reward = -1;
                // A tournament-end message with the reward of first place in the tour data: 30 gold and 3 keys.
                pressMessage(host, () =>
                {
                    // The reward id is read inside add, after the sign-in and frames that
                    // pressMessage runs first.
                    reward = global::ui.TTournamentLobby.rewards[0];
                    // Message kind 6 (field "o") carries tournament data with reward id "i" and
                    // place "p" 1.
                    user.notifyMessages.Add(JsonMapper.ToObject("{\"i\":\"t1\",\"o\":6,\"d\":{\"t\":{\"i\":" + reward + ",\"p\":1}}}"));
                });

                Assert.True(host.runUntil(() => ui.findWindow(typeof(TTournamentReward)) != null));
                var window = ui.findWindow(typeof(TTournamentReward));
                var texts = window.view.getGameObject().GetComponentsInChildren<UnityEngine.UI.Text>().Select(x => x.text).ToList();
                // The window lists the reward amounts as "x30" gold and "x3" keys.
                Assert.Contains("x30", texts);
                Assert.Contains("x3", texts);
                ((GiftFromFriendsView)window.view).getPressed();

                // getPressed credits 30 gold and 3 keys once the server answers. The /t/r request
                // carries the reward id, and the window closes.
                Assert.True(host.runUntil(() => user.gold == gold + 30));
                Assert.Equal(keys + 3, user.starKeys);
                Assert.Equal(reward.ToString(), host.server.receivedAt("/t/r")[0].form["i"]);
                Assert.Null(ui.findWindow(typeof(TTournamentReward)));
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
                var view = (DevConsolePopupView)window.view;
                // One frame builds the console before its fields are looked up by name.
                host.frame();
                // The amounts are typed into the console's fields.
                view.transform.Find("goldToAdd").GetComponent<UnityEngine.UI.InputField>().text = "10";
                view.transform.Find("moneyToAdd").GetComponent<UnityEngine.UI.InputField>().text = "20";
                view.transform.Find("keysToAdd").GetComponent<UnityEngine.UI.InputField>().text = "3";

                // Each addResource call reads the input field matching its resource and adds that
                // amount: 10 gold, 20 money and 3 keys.
                view.addResource("gold");
                view.addResource("money");
                view.addResource("keys");

                Assert.Equal(new[] { gold + 10, money + 20, keys + 3 }, new[] { user.gold, user.money, user.starKeys });
                // Gold is also added to the local server's record, not only to the client.
                Assert.Equal(gold + 10, Server.LocalServer.instance.user.getGold());
                // The advertising id and the hosts are shown.
                Assert.Equal(((DevConsolePopupModel)window.model).advertisingId, view.transform.Find("advertisingId").GetComponent<UnityEngine.UI.Text>().text);
                // The first host item shows "prod".
                Assert.Equal("prod", view.transform.Find("hosts/item_1").GetComponentInChildren<UnityEngine.UI.Text>().text);
            }
        }

        [Fact]
        public void FinishWindowsNextMovesToTheNextLevel()
        {
            // At level 10 a won level shows the result screen.
            using (var host = playLevelTen(levelTenPlayer()))
            {
                var ui = host.container.Resolve<IUIManager>();
                // The cheat ends level ten as won.
                kitchenLib.TKitchen.instance.CheatLevelWin();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(FinishLevelWindow)) != null));
                host.frame();
                // The reward strip is at its start: its scroll arrows are off and dimmed.
                var view = (FinishLevelView)ui.findWindow(typeof(FinishLevelWindow)).view;
                // The left arrow is disabled and drawn at alpha 0.5.
                Assert.False(view.RewardScrollLeftBtn.enabled);
                Assert.Equal(0.5f, view.RewardScrollLeftBtn.image.color.a);
                // Winning level ten titles the screen with the next level, 11.
                Assert.Equal("Level 11", view.transform.Find("levelTitle").GetComponent<UnityEngine.UI.Text>().text);

                view.nextPressed();

                // Next closes the window and sets the map's start level to 11.
                Assert.True(host.runUntil(() => ui.findWindow(typeof(FinishLevelWindow)) == null && mapLib.TMap.startLevel == 11));
            }
        }

        [Fact]
        public void LostLevelReplayShowsOffer1010ThenTheHintThenTheStartWindow()
        {
            // Offer 1010 is active for levels 9 to 12.
            using (var host = replayLostLevelTen(9))
            {
                // Offer 1010 covers levels 9 to 12, so a replay of level ten shows it first.
                var ui = host.container.Resolve<IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TOfferAfterLose)) != null));
                host.frame();
                ((OfferAfterLoseView)ui.findWindow(typeof(TOfferAfterLose)).view).closePressed();
                // Closing the offer opens the hint, and the start window waits until the hint is
                // closed.
                Assert.True(host.runUntil(() => ui.findWindow(typeof(THintsAfterLooseWindow)) != null));
                Assert.Null(ui.findWindow(typeof(StartLevelWindow)));
                host.frame();
                // Level ten lets one guest go: its hint is the one of that kind, with its picture.
                var hint = (HintsAfterLooseView)ui.findWindow(typeof(THintsAfterLooseWindow)).view;
                // The hint text is the localization entry HINT_possibleToLose_1, and its picture
                // is FBHints[1].
                Assert.Equal(host.container.Resolve<ILocalization>()["HINT_possibleToLose_1"], hint.MainText.text);
                Assert.Same(hint.FBHints[1], hint.MainImage.sprite);
                hint.ClosePopup();

                // Closing the hint finally opens the level's start window.
                Assert.True(host.runUntil(() => ui.findWindow(typeof(StartLevelWindow)) != null));
            }
        }

        [Fact]
        public void LostLevelOutsideTheOffersLevelsGoesStraightToTheHint()
        {
            // Offer 1010 is active for levels 11 to 12 only.
            using (var host = replayLostLevelTen(11))
            {
                var ui = host.container.Resolve<IUIManager>();
                // With the offer starting at 11, level ten is outside its range: the hint opens
                // with no offer before it.
                Assert.True(host.runUntil(() => ui.findWindow(typeof(THintsAfterLooseWindow)) != null));
                Assert.Null(ui.findWindow(typeof(TOfferAfterLose)));
            }
        }

        [Fact]
        public void BeginnersKitBuyGoesToTheStoreAndEndsUnpaid()
        {
            using (var host = boot())
            {
                var ui = host.container.Resolve<IUIManager>();
                var purchases = host.container.Resolve<Purchases.IPurchasesManager>();
                // The store's products load asynchronously; buying is tried only once
                // kitchen.offer1008 is known.
                Assert.True(host.runUntil(() => purchases.GetProduct("kitchen.offer1008") != null));
                var failed = new System.Collections.Generic.List<string>();
                purchases.onPurchaseFailed.AddListener((id, reason) => failed.Add(id));
                int money = app.Game.instance.user.money;
                var window = ui.showWindow(typeof(TOfferBeginnersKit));
                host.frame();

                ((OfferBeginnersKitView)window.view).buyPressed();

                // The purchase fails for exactly that product, and money is left unchanged.
                Assert.True(host.runUntil(() => failed.Count > 0));
                Assert.Equal(new[] { "kitchen.offer1008" }, failed);
                Assert.Equal(money, app.Game.instance.user.money);
            }
        }

        [Fact]
        public void ConnectGivesTheFirstConnectRewardOnceAndLogoutSaysSo()
        {
            // An account is set before the host starts, so the login from the start screen
            // succeeds.
            Facebook.Unity.FB.account = new Facebook.Unity.FacebookUser { id = "1001", first_name = "Ann" };
            JsonData player = JsonMapper.ToObject(Server.DefaultContants.DEFAULT_AI);
            // The stored reply starts the player with 20 money.
            player["response"]["u"]["m"] = 20;
            PlayerPrefs.SetString(LocalDataManager.AI_KEY, player.ToJson());
            using (var host = boot())
            {
                var ui = host.container.Resolve<IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TStartScreenWindow)) != null));
                var start = (StartScreenView)ui.findWindow(typeof(TStartScreenWindow)).view;
                var user = app.Game.instance.user;
                int money = user.money;
                // The first toggle logs in.
                start.ToggleLogInLogOut();

                // The reward (money 10) comes with the flash vars fetched after the login.
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TFirstFBConnectWindow)) != null && !user.isFbRewardCanBeReceived));
                // The reward adds 10 to money in the client and in the local server's record.
                // isFbRewardCanBeReceived turns false, so it is given once.
                Assert.Equal(money + 10, user.money);
                Assert.Equal(money + 10, Server.LocalServer.instance.user.getMoney());
                ((FirstFBConnectView)ui.findWindow(typeof(TFirstFBConnectWindow)).view).closePressed();

                // The second toggle logs out and shows the logout box with its text.
                start.ToggleLogInLogOut();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TFBLogOutWindow)) != null));
                Assert.Equal("You have logged out of Facebook.", ((MessageBoxModel)ui.findWindow(typeof(TFBLogOutWindow)).model).text);
            }
        }

        [Fact]
        public void ConnectWithoutAnAccountSaysItFailed()
        {
            // No FB.account is set, so the login fails.
            using (var host = boot())
            {
                var ui = host.container.Resolve<IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TStartScreenWindow)) != null));

                ((StartScreenView)ui.findWindow(typeof(TStartScreenWindow)).view).ToggleLogInLogOut();

                // The failure opens the connect box with this text, and the first-connect reward
                // stays available.
                Assert.True(host.runUntil(() => ui.findWindow(typeof(TFBConnectDiscconectWindow)) != null));
                Assert.Equal("Could not connect to Facebook. Please try again later.", ((MessageBoxModel)ui.findWindow(typeof(TFBConnectDiscconectWindow)).model).text);
                Assert.True(app.Game.instance.user.isFbRewardCanBeReceived);
            }
        }

        [Fact]
        public void DevConsoleHostSwitchChangesTheRequestUrl()
        {
            using (var host = boot())
            {
                var view = (DevConsolePopupView)host.container.Resolve<IUIManager>().showWindow(typeof(DevConsolePopupWindow)).view;
                host.frame();

                // Switching to "dev" changes the request URL in FlashVars and writes the dev
                // host's address into the FV_KEY entry saved in PlayerPrefs.
                view.setActiveHost("dev");

                Assert.Equal("https://dev.gamehost.example", host.container.Resolve<FlashVars>().getVar(FlashVars.REQUEST_URL).ToString());
                Assert.Contains("https://dev.gamehost.example", PlayerPrefs.GetString("FV_KEY"));
            }
        }

        [Fact]
        public void DevConsoleCopiesTheProgressToTheClipboard()
        {
            using (var host = boot())
            {
                var view = (DevConsolePopupView)host.container.Resolve<IUIManager>().showWindow(typeof(DevConsolePopupWindow)).view;
                host.frame();

                view.copyProgress();

                // The clipboard holds one line per key: AI_KEY with the exact stored value, and an
                // FV_KEY line holding a JSON object.
                var lines = UniClipboard.GetText().Split('\n');
                Assert.Contains("AI_KEY: " + PlayerPrefs.GetString("AI_KEY"), lines);
                Assert.Contains(lines, x => x.StartsWith("FV_KEY: {"));
            }
        }

        [Fact]
        public void DevConsoleAddAsTesterRegistersTheDevice()
        {
            using (var host = boot())
            {
                var window = host.container.Resolve<IUIManager>().showWindow(typeof(DevConsolePopupWindow));
                host.frame();
                // The button's flag is on before the device is registered.
                Assert.True(((DevConsolePopupModel)window.model).addAsTesterEnabled);

                ((DevConsolePopupView)window.view).addAsTester();

                // After the server answers, the flag turns off. The /mo/di request carries the
                // device's unique identifier.
                Assert.True(host.runUntil(() => !((DevConsolePopupModel)window.model).addAsTesterEnabled));
                Assert.Equal(SystemInfo.deviceUniqueIdentifier, host.server.receivedAt("/mo/di")[0].form["i"]);
            }
        }

        /// <summary>
        /// Signs in (the inbox lists messages only for a signed-in player), puts a message with add,
        /// opens the inbox and presses the message's button.
        /// </summary>
        private static void pressMessage(GameHost host, Action add)
        {
            // The account and login make the player signed in; 30 frames let the sign-in settle
            // before add runs.
            Facebook.Unity.FB.account = new Facebook.Unity.FacebookUser { id = "1001", first_name = "Ann" };
            host.container.Resolve<Social.ISocialManager>().login(null);
            host.runUntil(() => false, 30);
            add();
            var window = host.container.Resolve<IUIManager>().showWindow(typeof(MessageWindow));
            host.frame();
            // GetComponentInChildren takes the first message item in hierarchy order, and its blue
            // button is pressed.
            var item = window.view.getGameObject().transform.Find("_messagesScrollContent").GetComponentInChildren<MessageItemView>();
            item.transform.Find("_blueButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        /// <summary>A player at level 10 with the devices it needs.</summary>
        /// <summary>
        /// Level 10 lost, then replayed from the fail window, with offer 1010 active from level
        /// offerFrom to 12.
        /// </summary>
        private GameHost replayLostLevelTen(int offerFrom)
        {
            // Built on the level-ten player; "aa" adds offer 1010 with ls as the first level and
            // le 12 as the last. Level ten is inside the range only when offerFrom is 10 or less.
            JsonData player = levelTenPlayer();
            player["response"]["aa"] = JsonMapper.ToObject("{\"1010\":{\"time\":1999999999,\"ls\":" + offerFrom + ",\"le\":12}}");
            var host = playLevelTen(player);
            var ui = host.container.Resolve<IUIManager>();
            // The cheat loses the level. Once the fail window has had a frame, replay is pressed,
            // and the caller waits for what follows.
            kitchenLib.TKitchen.instance.CheatLevelLose();
            Assert.True(host.runUntil(() => ui.findWindow(typeof(FailLevelWindow)) != null));
            host.frame();
            ((FailLevelView)ui.findWindow(typeof(FailLevelWindow)).view).replayPressed();
            return host;
        }

        /// <summary>
        /// Stored reply for a player past ten levels: ten "m" entries, each with g 15 and s 1, "c"
        /// set to 10, and items 104, 107, 10050 and 20007 with count 1 each.
        /// </summary>
        private static JsonData levelTenPlayer()
        {
            JsonData player = JsonMapper.ToObject(Server.DefaultContants.DEFAULT_AI);
            player["response"]["p"]["m"] = JsonMapper.ToObject("[" + string.Join(",", Enumerable.Repeat("{\"g\":15,\"s\":1}", 10)) + "]");
            player["response"]["p"]["c"] = 10;
            foreach (var id in new[] { "104", "107", "10050", "20007" })
            {
                player["response"]["i"][id] = JsonMapper.ToObject("{\"c\":1}");
            }
            return player;
        }

        /// <summary>Boots with the player and starts level 10 up to the running kitchen.</summary>
        private GameHost playLevelTen(JsonData player)
        {
            PlayerPrefs.SetString(LocalDataManager.AI_KEY, player.ToJson());
            // tutorialStatus is set to 0, as the daily bonus test also sets it before the player
            // starts a level.
            PlayerPrefs.SetInt("tutorialStatus", 0);
            // A level's progress is static: one left by an earlier test is not this level's start.
            kitchenLib.TKitchen.progress = null;
            var host = new GameHost(_folder);
            var ui = host.container.Resolve<IUIManager>();
            // The map navigator's current map must exist before a level can be taken from it.
            Assert.True(host.runUntil(() => ui.findWindow(typeof(TStartScreenWindow)) != null && host.container.Resolve<mapLib.TMapNavigator>().currentMap != null));
            var map = host.container.Resolve<mapLib.TMapNavigator>().currentMap;
            // Level ten is started from the map; the start window opens first.
            app.Game.instance.startGame(map, map.getLevel(10));
            Assert.True(host.runUntil(() => ui.findWindow(typeof(StartLevelWindow)) != null));
            ((StartLevelModel)ui.findWindow(typeof(StartLevelWindow)).model).play(new System.Xml.XmlNode[0], new System.Xml.XmlNode[0]);
            // Returns only once the kitchen runs and its static progress is set, which this start
            // makes new after the reset above.
            Assert.True(host.runUntil(() => kitchenLib.TKitchen.instance != null && kitchenLib.TKitchen.progress != null));
            return host;
        }

        /// <summary>
        /// Starts the game (a returning start if PlayerPrefs hold one) and presses the start
        /// screen's play.
        /// </summary>
        private GameHost play()
        {
            // The frame loop is reset so a host started earlier in the same test adds nothing to
            // it; the game then starts on the same folder and PlayerPrefs.
            PlayerLoop.Reset();
            var host = new GameHost(_folder);
            var ui = host.container.Resolve<IUIManager>();
            Assert.True(host.runUntil(() => ui.findWindow(typeof(TStartScreenWindow)) != null));
            ((IStartScreenModel)ui.findWindow(typeof(TStartScreenWindow)).model).startGame();
            return host;
        }

        /// <summary>
        /// A fresh start shows the comic; it is closed so the tests begin with no window open.
        /// </summary>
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
