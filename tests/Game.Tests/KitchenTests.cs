/*
 * Drives the game's kitchen from tests in two ways. The first two tests resolve Tutorial and
 * StatisticsManagerBriviRio from a small DiContainer filled in the constructor. The rest boot a
 * full GameHost from _folder and advance it frame by frame with runUntil until a window or kitchen
 * state appears. Before boot, PlayerForLevel and Opened build the saved player JSON in
 * PlayerPrefs; afterwards saved() reads back what the host wrote there. The tests share static
 * game state (TGuest.guestsNow, TKitchen.instance, app.Game.instance, TTimeCounter.win), so
 * several clear the guest list before booting.
 */
using System.Linq;
using System.Xml;
using Engine;
using Engine.Cache;
using Kitchen;
using kitchenLib;
using LitJson;
using mapLib;
using shop;
using stat;
using tutorialLib;
using UnityEngine;
using Xmls;
using Customization.restaurant;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    ///     The kitchen: the tutorial overlay and the level statistics as
    ///     ProjectInstaller binds them; the level as the program plays it:
    ///     GameHost boots to the start screen, a level starts as a door press starts it, guests are
    ///     served through the kitchen's views.
    /// </summary>
    public class KitchenTests : TestBase
    {
        /// <summary>
        /// xUnit builds a new test-class instance per test, so each test gets its own container and
        /// its own singletons.
        /// </summary>
        private readonly DiContainer _container = new DiContainer();

        public KitchenTests()
        {
            // AsSingle makes every resolve in this container return one shared instance, so
            // Tutorial and the statistics manager get the same log, loader and XML wrapper.
            _container.Bind<ILog>().To<Log>().AsSingle();
            _container.Bind<IResourceLoader>().To<ResourceLoader>().AsSingle();
            _container.Bind<IResourceManager>().To<ResourceManager>().AsSingle().WithArguments("config/resourceManager.json", "");
            _container.Bind<IFileCache>().To<FileCache>().AsSingle().WithArguments(string.Empty);
            _container.Bind<IXmlsAdapter>().To<XmlsAdapter>().AsSingle();
            // Bound to itself, not to an interface; the statistics test calls load on it before
            // resolving the statistics manager.
            _container.Bind<GameXmlWrapper>().AsSingle();
            _container.Bind<Tutorial>().AsSingle();
            _container.Bind<StatisticsManagerBriviRio>().AsSingle();
        }

        [Fact]
        public void TutorialStepShowsItsTextAndHoleAndItsButtonMovesOn()
        {
            // The overlay must be initialised with a parent transform before createMask; until
            // Visible is set, it stays hidden.
            var tutorial = _container.Resolve<Tutorial>();
            var ui = new GameObject("UIView");
            tutorial.initialization(ui.transform);
            Assert.False(tutorial.Visible);

            int next = 0;
            tutorial.Visible = true;
            // The hole's position and width below follow from these arguments: target (100, 50)
            // shifted by the last argument (0, 10) gives (100, 60), and the size 80 gives a hole
            // 160 wide. The handler only counts its calls.
            tutorial.createMask(TutorialClickTypes.OnPointerClick, 80, new Vector2(100, 50), "top", "Serve the guest",
                Vector2.zero, () => next++, "Next", 0, 0, true, new Vector2(0, 10));
            var view = tutorial.tutorialView;
            Assert.Equal("Serve the guest", view.text.text);
            Assert.Equal(new Vector2(100, 60), (Vector2)view.hole.position);
            Assert.Equal(160, view.hole.sizeDelta.x);
            // Pressing the step's button runs the handler once, so next goes from 0 to 1.
            view.button.onClick.Invoke();
            Assert.Equal(1, next);

            // A step without a target or handler covers the whole screen and has no button.
            tutorial.createMask(TutorialClickTypes.NoneClick, 0, null, string.Empty, "Well done", Vector2.zero, null, null, 0, 0, false, Vector2.zero);
            // The same view object is reused for the new step; hole and button are hidden, yet the
            // overlay stays visible.
            Assert.False(view.hole.gameObject.activeSelf);
            Assert.False(view.button.gameObject.activeSelf);
            Assert.True(tutorial.Visible);
        }

        [Fact]
        public void LevelStatisticsNameTheGameAndTellBoostersFromDevices()
        {
            // The game data is loaded before the statistics manager is resolved and queried.
            _container.Resolve<GameXmlWrapper>().load();
            var statistics = _container.Resolve<StatisticsManagerBriviRio>();
            // Each event records the current game id and the place tag set before it, so the tag
            // must be set before addExpendedItem for events[0] to carry "startlevel".
            statistics.createGameGUID();
            string game = statistics.getGameGUID();
            statistics.addTagPlace = "startlevel";
            statistics.addExpendedItem(new StatisticsManagerBriviRio.BuyStat { currency = "life", type = "energy", amount = 5 });

            Assert.Equal(game, statistics.events[0]["game"]);
            Assert.Equal("startlevel", statistics.events[0]["place"]);
            // A second createGameGUID gives a new id, so each level can be told apart in the
            // events.
            statistics.createGameGUID();
            Assert.NotEqual(game, statistics.getGameGUID());
            // 202 is chosen before a level, 205 used in it, 101 is a frying pan.
            Assert.Equal("prelevel", statistics.checkItemSubtype(202));
            Assert.Equal("ingame", statistics.checkItemSubtype(205));
            Assert.Null(statistics.checkItemSubtype(101));
        }

        /// <summary>
        /// 30 * 300 = 9000 frames, the bound passed to runUntil; a condition not met within it
        /// makes runUntil return false and the Assert.True fail.
        /// </summary>
        private const int MAX_FRAMES = 30 * 300;
        /// <summary>
        /// Set only by boot; the constructor-only tests leave them null, hence the null check in
        /// Dispose.
        /// </summary>
        private GameHost _host;
        private IUIManager _ui;

        public override void Dispose()
        {
            // The host is disposed before the base class does its own cleanup.
            _host?.Dispose();
            base.Dispose();
        }

        /// <summary>Boots to the start screen and presses its play.</summary>
        private void boot(bool tutorial, string player = null)
        {
            // Written before GameHost is built so the host reads them when it starts; without a
            // player argument, the saved data under AI_KEY is left as it is.
            PlayerPrefs.SetInt("tutorialStatus", tutorial ? 1 : 0);
            if (player != null)
            {
                PlayerPrefs.SetString(LocalDataManager.AI_KEY, player);
            }
            _host = new GameHost(_folder);
            _ui = _host.container.Resolve<IUIManager>();
            // Start-up shows either the comics window or the start screen first; the comics window
            // is closed if it came, and then the start screen's model starts the game.
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(TComicsWindow)) != null || _ui.findWindow(typeof(TStartScreenWindow)) != null, MAX_FRAMES));
            if (_ui.findWindow(typeof(TComicsWindow)) != null)
            {
                _ui.closeWindow(_ui.findWindow(typeof(TComicsWindow)));
            }
            ((IStartScreenModel)_ui.findWindow(typeof(TStartScreenWindow)).model).startGame();
        }

        private static JsonData saved()
        {
            // Returns the "response" object of the saved player: p.m holds one entry per level
            // with g (gold) and s (stars), p.c a level count, and i the items keyed by id with c
            // counts, the same shape PlayerForLevel writes.
            return JsonMapper.ToObject(PlayerPrefs.GetString(LocalDataManager.AI_KEY))["response"];
        }

        /// <summary>Starts location id as a door press does and presses Play in the start-level window.</summary>
        private void startLevel(int id)
        {
            // The level is taken from the navigator's current map; the empty node arrays mean Play
            // is pressed with nothing chosen in the window.
            var map = _host.container.Resolve<TMapNavigator>().currentMap;
            app.Game.instance.startGame(map, map.getLevel(id));
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(StartLevelWindow)) != null, MAX_FRAMES));
            ((StartLevelModel)_ui.findWindow(typeof(StartLevelWindow)).model).play(new XmlNode[0], new XmlNode[0]);
        }

        private static void click(Transform view)
        {
            // Finds the first ClickReciever under the view and fires its click, which the game
            // handles as a tap on that object.
            view.GetComponentInChildren<ClickReciever>().onClick.Invoke(true, null, null);
        }

        /// <summary>
        /// Cooks the guest's dish through the views: each ingredient carried to the recipe's device,
        /// its cooking time waited, the dish carried to the guest.
        /// </summary>
        private void serve(TGuest guest)
        {
            // The dish comes from the guest's first dish id, looked up as a string key in the
            // game's products.
            var kitchen = TKitchen.instance;
            var dish = (XmlElement)app.Game.instance.products[guest.getDishId[0].ToString()];
            var recipe = dish["recipes"];
            // The recipe's item id is the device type; the device's view is found by the owned
            // item's code wrapped in underscores.
            int deviceType = int.Parse(recipe["item"].GetAttribute("id"));
            var device = kitchen.clip.findDevice("_" + app.Game.instance.user.items.find(deviceType).code + "_");
            foreach (XmlElement prod in recipe.GetElementsByTagName("prod"))
            {
                // Each ingredient is clicked, then the test waits until the character holds it
                // (item1 set), clicks the device, and waits until item1 is empty again, so
                // ingredients go in one at a time.
                click(kitchen.clip.findItem("item" + prod.GetAttribute("id")));
                Assert.True(_host.runUntil(() => kitchen.myPers.item1 != null, MAX_FRAMES));
                click(device);
                Assert.True(_host.runUntil(() => kitchen.myPers.item1 == null, MAX_FRAMES));
            }
            // Only once the device has finished cooking does a click on it hand the finished dish
            // to the character; clicking the guest then delivers it.
            Assert.True(_host.runUntil(() => !kitchen.techIsBusy(deviceType), MAX_FRAMES));
            click(device);
            Assert.True(_host.runUntil(() => kitchen.myPers.item1 != null, MAX_FRAMES));
            guest.clicked();
        }

        [Fact]
        public void TheStartWindowShowsTheRecipesNewBadgeAndTheBoostersCountsAndAPressedBoosterIsChecked()
        {
            // At level 13 (timed) the time booster 202 (one owned) is offered; dish 52 opened at level 5.
            boot(false, PlayerForLevel(13));
            var map = _host.container.Resolve<TMapNavigator>().currentMap;
            // The level is started directly rather than through startLevel because the window must
            // be inspected before Play is pressed.
            app.Game.instance.startGame(map, map.getLevel(13));
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(StartLevelWindow)) != null, MAX_FRAMES));
            // One more frame passes before the view is read.
            _host.frame();
            var view = (StartLevelView)_ui.findWindow(typeof(StartLevelWindow)).view;

            Assert.All(view.getRecipeItems, recipe => Assert.False(recipe.newIconImage.gameObject.activeSelf));
            // Single asserts that exactly one booster row has id 202; its count label shows the
            // one owned, and pressing it turns its check mark on.
            var booster = view.getBoosterItems.Single(item => item.xmlData.Attributes["id"].Value == "202");
            Assert.Equal("1", booster.transform.Find("count").GetComponent<UnityEngine.UI.Text>().text);
            Assert.False(booster.transform.Find("check").gameObject.activeSelf);
            booster.itemPressed();
            Assert.True(booster.transform.Find("check").gameObject.activeSelf);
        }

        [Fact]
        public void ALevelServedToTheEndIsWonWithTheDataGoldAndStarsTheLocalServerRecords()
        {
            // Guests of a kitchen an earlier test left mid-level stay in the static list, and the
            // level ends only when the list is empty.
            TGuest.guestsNow.Clear();
            // Remembers the guests already served, so the loop never serves a guest twice.
            var served = new System.Collections.Generic.HashSet<TGuest>();
            boot(false);
            startLevel(0);
            // The kitchen exists and its first guest has come before the location data is read.
            Assert.True(_host.runUntil(() => TKitchen.instance != null && TGuest.guestsNow.Count > 0, MAX_FRAMES));
            var location = TKitchen.instance.loc.location.xml;

            // Every guest of location 0 is served its order as it sits down.
            while (_host.runUntil(() => _ui.findWindow(typeof(MainGameWindow)) == null
                || TGuest.guestsNow.Any(g => g.activeClient && !served.Contains(g)), MAX_FRAMES) && _ui.findWindow(typeof(MainGameWindow)) != null)
            {
                // The loop's runUntil waits until the main window closes or an unserved seated
                // guest appears; the loop goes on only while the main window is still open, so a
                // closed window ends it. Each pass serves the first such guest.
                var guest = TGuest.guestsNow.First(g => g.activeClient && !served.Contains(g));
                served.Add(guest);
                serve(guest);
            }
            // The local server records the level complete; below level 9 the next level follows.
            Assert.True(_host.runUntil(() => saved()["p"]["m"].Count == 1, MAX_FRAMES));

            // Stars as the data's star1..3 give them for the gold earned, and the server keeps both.
            JsonData level = saved()["p"]["m"][0];
            // Stars follow from the location's thresholds: with star1, star2 and star3 at 100, 200
            // and 300, gold 250 gives 2 stars and gold 320 gives 3.
            int gold = (int)level["g"];
            int stars = gold >= int.Parse(location.Attributes["star3"].Value) ? 3 : gold >= int.Parse(location.Attributes["star2"].Value) ? 2 : 1;
            Assert.True(gold >= int.Parse(location.Attributes["star1"].Value));
            Assert.Equal(stars, (int)level["s"]);
            // One level counted complete on the server.
            Assert.Equal(1, (int)saved()["p"]["c"]);
            // The player's gold rises from 2200 by exactly the gold the level earned.
            Assert.Equal(2200 + gold, app.Game.instance.user.gold);
        }

        [Fact]
        public void GuestsPastTheLostLimitOpenTheContinuationOfferAndDecliningItLoses()
        {
            // Location 10 lets one guest go (mans lost="1"); the player has its grill and coffee maker.
            boot(false, PlayerForLevel(10, 20007, 10050));
            startLevel(10);
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(TContinuationWindow)) != null, MAX_FRAMES));
            // The offer opens when the lost guests reach the location's limit.
            Assert.Equal(TKitchen.instance.possibleToLose, TKitchen.instance.visitorsLost);
            _host.frame();
            var continuation = (ContinuationView)_ui.findWindow(typeof(TContinuationWindow)).view;
            Assert.Equal("+3 guests", continuation.transform.Find("_buyButtonLabel").GetComponent<UnityEngine.UI.Text>().text);
            // The HUD counts the lost guests against the limit.
            Assert.True(TTimeCounter.win.menLostText.gameObject.activeSelf);
            // Only 30 frames are allowed here: the HUD shows lost guests over the limit, 1/1.
            Assert.True(_host.runUntil(() => TTimeCounter.win.menLostText.text == "1/1", 30));

            // Declining the offer goes to the map and ends the level.
            continuation.goToMap();

            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(FailLevelWindow)) != null, MAX_FRAMES));
            // A lost level leaves the player's level at 10.
            Assert.Equal(10, app.Game.instance.user.level);
        }

        [Fact]
        public void TheTimedLevelEndsWhenItsTimeIsOutAndMoreTimeRunsTheClockAgain()
        {
            TGuest.guestsNow.Clear();
            // Location 6 gives 120 seconds; nobody is served, so the time runs out unwon. The
            // player has the 10 money that 15 more seconds (item 201) cost.
            JsonData player = JsonMapper.ToObject(PlayerForLevel(6, 20007, 10050));
            // u.m is the player's money, set to the 10 that the extra time costs.
            player["response"]["u"]["m"] = 10;
            boot(false, player.ToJson());
            startLevel(6);
            Assert.True(_host.runUntil(() => TKitchen.instance != null && TGuest.guestsNow.Count > 0, MAX_FRAMES));
            var clock = TTimeCounter.win.timerText;
            Assert.True(clock.gameObject.activeSelf);
            // With 120 seconds given, the clock reads 1:50 once 10 seconds have passed.
            Assert.True(_host.runUntil(() => clock.text == "1:50", MAX_FRAMES));
            // The instant dish (item 205) opens at level 8: its button is off.
            var bar = TKitchen.instance.clip.boostersPanel.transform;
            Assert.False(bar.Find("instantDishButton").GetComponent<UnityEngine.UI.Button>().interactable);

            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(TContinuationWindow)) != null, MAX_FRAMES));
            Assert.True(TTimeCounter.win.finished);
            // When time runs out, the timer is marked finished and the clock stops at zero.
            Assert.Equal("0:00", clock.text);

            // "More time" buys 15 seconds (item 201) and the clock runs again, then ends the level lost.
            _host.frame();
            ((ContinuationView)_ui.findWindow(typeof(TContinuationWindow)).view).buyPressed();
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(TContinuationWindow)) == null, MAX_FRAMES));
            // Buying the time spends all 10 money, and the timer is no longer finished.
            Assert.Equal(0, app.Game.instance.user.money);
            Assert.False(TTimeCounter.win.finished);
            // The 15 seconds added count down through 0:10 before the level fails.
            Assert.True(_host.runUntil(() => clock.text == "0:10", MAX_FRAMES));
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(FailLevelWindow)) != null, MAX_FRAMES));
            // The failed level leaves the player at level 6.
            Assert.Equal(6, app.Game.instance.user.level);
        }

        [Fact]
        public void PauseStopsTheKitchenAndGoingToTheMapEndsTheLevelUnwon()
        {
            TGuest.guestsNow.Clear();
            boot(false);
            startLevel(0);
            // Pausing needs a running level with guests.
            Assert.True(_host.runUntil(() => TGuest.guestsNow.Count > 0, MAX_FRAMES));

            ((MainGameView)_ui.findWindow(typeof(MainGameWindow)).view).pausePressed();
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(PauseWindow)) != null, MAX_FRAMES));
            Assert.True(TKitchen.instance.paused);
            // Sent to the background and back twice, the kitchen stays paused behind the window.
            PlayerLoop.PauseApplication(true);
            PlayerLoop.PauseApplication(false);
            PlayerLoop.PauseApplication(true);
            PlayerLoop.PauseApplication(false);
            Assert.True(TKitchen.instance.paused);
            // Closed, the window lets the background pause the kitchen again.
            ((PauseView)_ui.findWindow(typeof(PauseWindow)).view).closePressed();
            // Closing the window resumes the kitchen, and from then on the application's
            // background state alone pauses and resumes it.
            Assert.False(TKitchen.instance.paused);
            PlayerLoop.PauseApplication(true);
            Assert.True(TKitchen.instance.paused);
            PlayerLoop.PauseApplication(false);
            Assert.False(TKitchen.instance.paused);

            ((MainGameView)_ui.findWindow(typeof(MainGameWindow)).view).pausePressed();
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(PauseWindow)) != null, MAX_FRAMES));
            ((PauseView)_ui.findWindow(typeof(PauseWindow)).view).gotoMapPressed();
            // Going to the map closes the main window and removes the kitchen instance.
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(MainGameWindow)) == null, MAX_FRAMES));
            Assert.Null(TKitchen.instance);
            // No level is recorded complete and the player's level stays 0.
            Assert.Equal(0, (int)saved()["p"]["c"]);
            Assert.Equal(0, app.Game.instance.user.level);
        }

        [Fact]
        public void PastItsTutorialALevelOpensWithItsGoalsAndTheGuestsComeWhenTheyClose()
        {
            TGuest.guestsNow.Clear();
            // Location 10 shows its goals once the tutorial step "200" is done.
            boot(false, PlayerForLevel(10, 20007, 10050));
            // The user only exists once the boot has loaded it, and the tutorial flag must be set
            // before the level starts.
            Assert.True(_host.runUntil(() => app.Game.instance.user != null, MAX_FRAMES));
            app.Game.instance.user.tutorialState["200"] = 1;
            startLevel(10);

            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(LevelGoalsPopup)) != null, MAX_FRAMES));
            _host.frame();
            Assert.Contains("Lose no more than 1 guest", _ui.findWindow(typeof(LevelGoalsPopup)).view.getGameObject().GetComponentsInChildren<LevelGoalItemView>().Select(i => i.descriptionText.text));
            // No guests come while the goals popup is open.
            Assert.Empty(TGuest.guestsNow);
            // Nothing closes the popup here; the test waits for it to close by itself and for the
            // first guest to come.
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(LevelGoalsPopup)) == null && TGuest.guestsNow.Count > 0, MAX_FRAMES));
        }

        [Fact]
        public void AnInstantCookBoosterPressedInTheLevelIsSpentAndOnUntilItsTimeEnds()
        {
            TGuest.guestsNow.Clear();
            // PlayerForLevel writes any id into the items with count 1, so the booster 204 is
            // owned once, like the devices.
            boot(false, PlayerForLevel(10, 20007, 10050, 204));
            startLevel(10);
            Assert.True(_host.runUntil(() => TGuest.guestsNow.Count > 0, MAX_FRAMES));

            // The bar shows the booster's count and lets it be pressed; while on, its progress shows.
            var bar = TKitchen.instance.clip.boostersPanel.transform;
            Assert.Equal("1", bar.Find("instantCookCount").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(bar.Find("instantCookButton").GetComponent<UnityEngine.UI.Button>().interactable);
            Assert.False(bar.Find("instantCookActive").gameObject.activeSelf);
            bar.GetComponent<IngameBoosterPanel>().ingameBoosterPressed("instantCook");
            // The instant-cook state is a static flag on TItemDevice, set once the press is
            // handled.
            Assert.True(_host.runUntil(() => itemsLib.TItemDevice.instantCook, MAX_FRAMES));
            // Pressing spends the only one: the count drops to 0 and the item is removed from the
            // saved items.
            Assert.Equal(0, app.Game.instance.user.items.find(204).count);
            Assert.False(saved()["i"].Keys.Contains("204"));
            // The resource log that support sends names the booster spent.
            _host.container.Resolve<LogSupport.LogManager>().sendLogs(LogSupport.SendLogController.SendLogType.RESOURSES);
            // The newest request to /mo/lo whose Log-Type header is RESOURSES, the type sendLogs
            // was asked to send.
            System.Func<GameServerStandIn.ReceivedRequest> sent = () => _host.server.receivedAt("/mo/lo").LastOrDefault(r => r.headers.TryGetValue("Log-Type", out var type) && type == "RESOURSES");
            Assert.True(_host.runUntil(() => sent() != null, MAX_FRAMES));
            // The request body is zlib-compressed text; decompressed, it must name the spent
            // booster.
            using (var log = new System.IO.StreamReader(new System.IO.Compression.ZLibStream(new System.IO.MemoryStream(sent().body), System.IO.Compression.CompressionMode.Decompress)))
            {
                Assert.Contains("USE ITEMS 204", log.ReadToEnd());
            }
            // While on, the bar shows count 0 and the active indicator, until the flag clears by
            // itself.
            Assert.Equal("0", bar.Find("instantCookCount").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(bar.Find("instantCookActive").gameObject.activeSelf);
            Assert.True(_host.runUntil(() => !itemsLib.TItemDevice.instantCook, MAX_FRAMES));
        }

        [Fact]
        public void AHeartBlastPressedFromLevel25IsSpentAndCalmsTheGuests()
        {
            TGuest.guestsNow.Clear();
            // Past level 25 (its unlocks and posts opened), a won level of its map page played again.
            boot(false, Opened(PlayerForLevel(26, 20007, 10050, 203), new[] { 14, 18, 22 }, 4));
            startLevel(23);
            Assert.True(_host.runUntil(() => TGuest.guestsNow.Count > 0, MAX_FRAMES));

            TKitchen.instance.clip.boostersPanel.GetComponent<IngameBoosterPanel>().ingameBoosterPressed("heartBlast");
            // The press is handled once the kitchen's lovedYou flag is set; it spends the only
            // booster and leaves the kitchen running.
            Assert.True(_host.runUntil(() => TKitchen.instance.lovedYou, MAX_FRAMES));
            Assert.Equal(0, app.Game.instance.user.items.find(203).count);
            Assert.False(saved()["i"].Keys.Contains("203"));
            Assert.False(TKitchen.instance.paused);
        }

        [Fact]
        public void AnInstantDishServesTheNextGuestClickedWithoutCookingAndIsSpentThen()
        {
            TGuest.guestsNow.Clear();
            // At level 39 (its unlocks and posts opened), the level of its map page played.
            boot(false, Opened(PlayerForLevel(39, 20007, 10050, 205), new[] { 14, 18, 22, 26, 30, 34, 38 }, 6));
            startLevel(39);
            // A seated guest must be present to receive the instant dish.
            Assert.True(_host.runUntil(() => TGuest.guestsNow.Any(g => g.activeClient), MAX_FRAMES));

            TKitchen.instance.clip.boostersPanel.GetComponent<IngameBoosterPanel>().ingameBoosterPressed("instantDish");
            Assert.True(_host.runUntil(() => TKitchen.instance.instantDish, MAX_FRAMES));
            // The booster stays in the saved items while it is armed; it is spent only when a
            // guest is served.
            Assert.True(saved()["i"].Keys.Contains("205"));
            var guest = TGuest.guestsNow.First(g => g.activeClient);
            // Clicking the guest serves it without any cooking.
            guest.clicked();

            // Once the guest has left, the instant dish is off and the booster's count and saved
            // entry are gone.
            Assert.True(_host.runUntil(() => !guest.activeClient, MAX_FRAMES));
            Assert.False(TKitchen.instance.instantDish);
            Assert.Equal(0, app.Game.instance.user.items.find(205).count);
            Assert.False(saved()["i"].Keys.Contains("205"));
        }


        [Fact]
        public void TheOvenAsksForTheCookieShapeAndCooksTheChosenOne()
        {
            // Location 11 bakes dough (prod 9) in the oven (20010) into star (55) or heart (56) cookies.
            TGuest.guestsNow.Clear();
            boot(false, PlayerForLevel(11, 20007, 10050, 20010));
            startLevel(11);
            Assert.True(_host.runUntil(() => TGuest.guestsNow.Count > 0, MAX_FRAMES));
            var kitchen = TKitchen.instance;
            var oven = kitchen.clip.findDevice("_20010_");

            // The dough is carried to the oven, which opens the shape popup instead of starting to
            // cook.
            click(kitchen.clip.findItem("item9"));
            Assert.True(_host.runUntil(() => kitchen.myPers.item1 != null, MAX_FRAMES));
            click(oven);
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(CookiesShapePopup)) != null, MAX_FRAMES));
            var popup = _ui.findWindow(typeof(CookiesShapePopup));
            // Two frames are run so the shapes exist; the false condition only makes runUntil use
            // up its frames.
            _host.runUntil(() => false, 2); // the view lays out its shapes in Start
            ((CookiesShapeView)popup.view).getShape(1).GetComponent<ShapeItemView>().itemPressed();

            // Choosing a shape closes the popup; the test then waits for the oven to finish
            // baking.
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(CookiesShapePopup)) == null && !kitchen.techIsBusy(20010), MAX_FRAMES));
            click(oven);
            Assert.True(_host.runUntil(() => kitchen.myPers.item1 != null, MAX_FRAMES));
            // The baked item the character takes out has id 56, the heart cookie of shape index 1.
            Assert.Equal(56, kitchen.myPers.item1.itemId);
        }

        [Fact]
        public void ADeviceThePlayerLacksStopsTheStartWithTheBuyDialogAndBuyingItStartsTheLevel()
        {
            // Location 1 cooks sausages on the grill (item 20007, 100 gold), which a new player lacks.
            boot(false, PlayerForLevel(1));
            startLevel(1);

            // The level does not start; the buy window opens for the missing grill instead.
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(BuyItemWindow)) != null, MAX_FRAMES));
            var buy = (BuyItemModel)_ui.findWindow(typeof(BuyItemWindow)).model;
            Assert.Equal(20007, buy.itemData.id);
            // The saved u.e value reads 50 before the purchase and must read 45 after it.
            Assert.Equal(50, (int)saved()["u"]["e"]);

            buy.buy();
            Assert.True(_host.runUntil(() => (int)saved()["u"]["e"] == 45, MAX_FRAMES));
            Assert.Equal(1, app.Game.instance.user.items.find(20007).count);
            // The grill's 100 gold is taken from 2200.
            Assert.Equal(2200 - 100, app.Game.instance.user.gold);
        }

        [Fact]
        public void TheFirstTutorialStepStartsOnLevelZeroAndIsSaved()
        {
            // With the tutorial flag set, pressing play leads straight into level 0 with the
            // tutorial shown.
            boot(true);
            var tutorial = _host.container.Resolve<Tutorial>();

            Assert.True(_host.runUntil(() => TKitchen.instance != null && tutorial.Visible, MAX_FRAMES));
            Assert.Equal(0, TKitchen.instance.loc.id);
            // The step's text is the localised TUTORIAL_101 string.
            Assert.Equal(_host.container.Resolve<Engine.Localization.ILocalization>()["TUTORIAL_101"], tutorial.tutorialView.text.text);
            Assert.True(_host.runUntil(() => saved()["u"]["t"].Keys.Contains("gf1"), MAX_FRAMES));
            // The saved tutorial state gets a gf1 list whose first value is step 101.
            Assert.Equal(101, (int)saved()["u"]["t"]["gf1"][0]);
        }

        [Fact]
        public void AShopDeviceBoughtIsOwnedAndPaid()
        {
            // At level 6 the shop offers the better frying pan (item 102, 500 gold) and the 3-item tray (10080).
            boot(false, PlayerForLevel(6));
            // Opens the shop scene rather than a level.
            app.Game.instance.startShop();
            Assert.True(_host.runUntil(() => TNewShop.instance != null, MAX_FRAMES));
            Assert.True(TNewShop.instance.clip.findDevice("_10080_").gameObject.activeSelf);

            // Clicking the owned pan opens the shop window; its gold label updates over frames, so
            // the test waits for 2200.
            click(TNewShop.instance.clip.findDevice("_101_"));
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(TBuyInShop)) != null, MAX_FRAMES));
            var shopWindow = _ui.findWindow(typeof(TBuyInShop));
            var model = (BuyInShopModel)shopWindow.model;
            var shown = ((Component)shopWindow.view).transform;
            Assert.True(_host.runUntil(() => shown.Find("gold").GetComponent<UnityEngine.UI.Text>().text == "2200", MAX_FRAMES));
            // The window shows one row for each item its model offers.
            Assert.Equal(model.items.Count, shown.Find("_itemsScrollContent").childCount);
            model.buyItem(app.Game.instance.gameXML.getItem(102));

            // The purchase adds one pan, takes 500 gold and saves the item with count 1.
            Assert.True(_host.runUntil(() => app.Game.instance.user.items.find(102).count == 1, MAX_FRAMES));
            Assert.Equal(2200 - 500, app.Game.instance.user.gold);
            Assert.Equal(1, (int)saved()["i"]["102"]["c"]);
        }

        /// <summary>
        /// The new player's saved data moved on to a level (its earlier levels won with one star),
        /// with the devices bought on the way.
        /// </summary>
        private static string PlayerForLevel(int level, params int[] devices)
        {
            // Starts from the default saved player and replaces its level list: level 3 gives
            // three entries, each with gold 15 and one star, and a level count p.c of 3.
            JsonData player = JsonMapper.ToObject(Server.DefaultContants.DEFAULT_AI);
            var maps = new JsonData();
            maps.SetJsonType(JsonType.Array);
            for (int i = 0; i < level; i++)
            {
                maps.Add(JsonMapper.ToObject("{\"g\":15,\"s\":1}"));
            }
            player["response"]["p"]["m"] = maps;
            player["response"]["p"]["c"] = level;
            foreach (int device in devices)
            {
                // Each id, device or booster, is saved as owned once (c 1).
                player["response"]["i"][device.ToString()] = JsonMapper.ToObject("{\"c\":1}");
            }
            return player.ToJson();
        }

        /// <summary>The saved player with the map unlocks of these levels opened and the posts up to post.</summary>
        private static string Opened(string player, int[] unlockLevels, int post)
        {
            // Builds the ul list as one-key objects: {14, 18, 22} gives
            // [{"14":[1,1,1]},{"18":[1,1,1]},{"22":[1,1,1]}], and p.b is set to the post number.
            JsonData data = JsonMapper.ToObject(player);
            var unlocks = new JsonData();
            unlocks.SetJsonType(JsonType.Array);
            foreach (int level in unlockLevels)
            {
                unlocks.Add(JsonMapper.ToObject("{\"" + level + "\":[1,1,1]}"));
            }
            data["response"]["u"]["ul"] = unlocks;
            data["response"]["p"]["b"] = post;
            return data.ToJson();
        }
    }
}
