using System;
using System.Linq;
using System.Xml;
using kitchenLib;
using Engine;
using Kitchen;
using LitJson;
using mapLib;
using mapLib.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    ///     The map from the start screen: doors, the security post, star chests and the
    ///     move to the next level.
    /// </summary>
    public class MapTests : TestBase
    {
        private GameHost _host;
        private IUIManager _ui;

        public MapTests()
        {
            // Static state an earlier test's level leaves behind (the kitchen is freed only at a level's end).
            TKitchen.instance = null;
        }

        public override void Dispose()
        {
            _host?.Dispose();
            Facebook.Unity.FB.LogOut();
            Facebook.Unity.FB.account = null;
            Facebook.Unity.FB.friends.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Starts to the start screen, sets the map progress (levels 0..passed-1 won with 3 stars,
        /// last opened post blockPost) and shows the page of level 0 as MainMenuView does.
        /// </summary>
        private TMapView startToMap(int passed, int keys, int blockPost = 0, string chests = "[]", string more = "")
        {
            _host = new GameHost(_folder);
            _ui = _host.container.Resolve<IUIManager>();
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(TStartScreenWindow)) != null));
            // The player agrees and closes the start screen: only the map's window stays open.
            ((AgreementPopupModel)_ui.findWindow(typeof(AgreementPopupWindow)).model).agree();
            ((StartScreenModel)_ui.findWindow(typeof(TStartScreenWindow)).model).close();

            var levels = string.Join(",", Enumerable.Repeat("{\"g\":100,\"s\":3}", passed));
            app.Game.instance.user.update(JsonMapper.ToObject("{\"p\":{\"m\":[" + levels + "],\"c\":" + passed + ",\"b\":" + blockPost + ",\"ce\":" + chests + more + "}}"));
            app.Game.instance.user.starKeys = keys;
            var view = _host.container.Resolve<ITMapViewFactory>().Create(0);
            view.connect(_host.container.Resolve<TMapFactory>().Create(0));
            return view;
        }

        private void press(TMapView view, int locationId)
        {
            view.doors.First(d => !d.isBonus && d.locationId == locationId).instance.GetComponent<DoorData>()
                .doorClicked(false, new PointerEventData(null), null);
            _host.runUntil(() => false, 2);
        }

        [Fact]
        public void DoorPressOnOpenLocationStartsTheLevel()
        {
            var view = startToMap(2, 0);
            _host.frame();
            // The door shows its level number through its binding.
            Assert.Equal("3", view.doors.First(d => !d.isBonus && d.locationId == 2).instance.transform.Find("number").GetComponent<UnityEngine.UI.Text>().text);
            // Each floor's stairs stand at the floor's own height.
            Assert.All(view.floors.Select(f => (TFloor)f.getSource(TFloor.NAME)), floor => Assert.Equal(floor.floorYPos, floor.stairsPos.y));

            press(view, 2);

            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(StartLevelWindow)) != null));
            Assert.Equal(2, app.Game.instance.user.currentLevelId);
        }

        [Fact]
        public void DoorBehindTheActivePostStartsNothingAndTheGuardOpensThePostWindow()
        {
            // Post 0 (level 7) with no post opened yet (b -1): at user level 8 it blocks location 8.
            var view = startToMap(8, 5, -1);

            press(view, 8);
            _host.runUntil(() => false, 30);
            Assert.Null(_ui.findWindow(typeof(StartLevelWindow)));

            view.securityPost.guardView.OnClick();
            var window = _ui.findWindow(typeof(TStopBlockpostWindow));
            Assert.NotNull(window);
            Assert.Equal(0, ((IStopBlockpostModel)window.model).PostData.Id);
        }

        [Fact]
        public void OpeningAPostWithEnoughKeysSpendsThem()
        {
            var view = startToMap(8, 5, -1);
            var post = _host.container.Resolve<IPosts>().activePost;

            view.securityPost.guardView.OnClick();
            ((StopBlockpostView)_ui.findWindow(typeof(TStopBlockpostWindow)).view).buyPressed();

            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(TOpenBlockpostWindow)) != null));
            Assert.Equal(5 - post.GetPrice(), app.Game.instance.user.starKeys);
            // Once the open-post window is closed, the door behind the post starts its level.
            ((NoConnectionView)_ui.findWindow(typeof(TOpenBlockpostWindow)).view).closePressed();
            press(view, 8);
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(StartLevelWindow)) != null));
        }

        [Fact]
        public void TooFewKeysLeaveThePostClosed()
        {
            startToMap(8, 1, -1);
            bool? opened = null;

            app.Game.instance.byePost(_host.container.Resolve<IPosts>().activePost, ok => opened = ok);

            Assert.False(opened);
            Assert.Equal(1, app.Game.instance.user.starKeys);
        }

        [Fact]
        public void ChestWithItsStarsReachedOpensAndCreditsItsRewards()
        {
            // Chest 0: levels 0..14, 30 stars, 300 gold; 30 stars counted, condition 1 (ready).
            var view = startToMap(10, 0, 0, "[{\"i\":0,\"t\":30,\"s\":1}]");
            var chest = _host.container.Resolve<IChests>().getChest(0);
            int gold = app.Game.instance.user.gold;

            view.chests[0].GetComponentInChildren<ClickReciever>().onClick.Invoke(true, new PointerEventData(null), null);
            var window = _ui.findWindow(typeof(ChestOpenWindow));
            Assert.NotNull(window);
            // The map chest's tooltip shows its text through its bindings.
            var tip = view.chests[0].instance.transform.Find("tooltip/text").GetComponent<UnityEngine.UI.Text>();
            Assert.True(_host.runUntil(() => tip.text == "The chest can be opened!"));
            var reward = ((ChestOpenView)window.view).transform.Find("rewards/item_0/count").GetComponent<UnityEngine.UI.Text>();
            Assert.True(_host.runUntil(() => reward.text == "300"));
            ((IChestOpenModel)window.model).close();

            Assert.True(_host.runUntil(() => chest.isCompleted));
            Assert.Equal(gold + 300, app.Game.instance.user.gold);
        }

        /// <summary>
        /// From the start screen: the door of level id, its start window's play, and the win as the
        /// developer console makes it (three stars' gold); the kitchen then ends the level itself.
        /// </summary>
        private void winFromTheStartScreen(int id)
        {
            if (id > 0)
            {
                // The player's saved data moved on to level id, with the devices its dishes need;
                // today's daily bonus is taken.
                var player = JsonMapper.ToObject(Server.DefaultContants.DEFAULT_AI);
                player["response"]["u"]["dr"] = 1;
                player["response"]["p"]["m"] = JsonMapper.ToObject("[" + string.Join(",", Enumerable.Repeat("{\"g\":15,\"s\":1}", id)) + "]");
                player["response"]["p"]["c"] = id;
                foreach (var device in new[] { "20007", "10050", "107" })
                {
                    player["response"]["i"][device] = JsonMapper.ToObject("{\"c\":1}");
                }
                PlayerPrefs.SetString(LocalDataManager.AI_KEY, player.ToJson());
            }
            PlayerPrefs.SetInt("tutorialStatus", 0);
            _host = new GameHost(_folder);
            _ui = _host.container.Resolve<IUIManager>();
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(TStartScreenWindow)) != null));
            ((AgreementPopupModel)_ui.findWindow(typeof(AgreementPopupWindow)).model).agree();
            ((IStartScreenModel)_ui.findWindow(typeof(TStartScreenWindow)).model).startGame();
            _host.runUntil(() => _ui.openCount == 1);
            var map = _host.container.Resolve<TMapNavigator>().currentMap;
            press(map.getLevel(id).view.transform.GetComponentInParent<TMapView>(), id);
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(StartLevelWindow)) != null));
            ((StartLevelModel)_ui.findWindow(typeof(StartLevelWindow)).model).play(new XmlNode[0], new XmlNode[0]);
            Assert.True(_host.runUntil(() => TKitchen.instance != null && _ui.findWindow(typeof(MainGameWindow)) != null));
            TKitchen.instance.CheatLevelWin();
        }

        [Fact]
        public void BelowLevelNineAWinGoesStraightToTheNextLevel()
        {
            winFromTheStartScreen(0);

            Assert.True(_host.runUntil(() => TKitchen.instance != null && TKitchen.instance.loc.id == 1));
            Assert.Equal(1, app.Game.instance.user.level);
        }

        [Fact]
        public void AWinsNextMovesTheMapToTheNextLevel()
        {
            winFromTheStartScreen(10);
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(FinishLevelWindow)) != null));

            ((FinishLevelModel)_ui.findWindow(typeof(FinishLevelWindow)).model).close(new FinishLevelModel.Result(FinishLevelModel.Result.NEXT));

            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(StartLevelWindow)) != null || _ui.findWindow(typeof(BuyItemWindow)) != null));
            Assert.Equal(11, app.Game.instance.user.currentLevelId);
        }

        [Fact]
        public void ATimedBonusDoorStartsItsBonusLevel()
        {
            // At level 8 the map opens bonus level 0 of map 0 (opening level 4) for its own time, a day.
            var view = startToMap(8, 3, 0);
            // The map refreshes as after a won level.
            app.Game.instance.updateMapsLocations(true);
            Assert.InRange(app.Game.instance.serverTime + 86400 - (int)app.Game.instance.user.getBonusLevelData(0)["t"], 0, 5);
            // The door shows itself and its countdown through its bindings.
            var door = view.doors.First(d => d.isBonus && d.locationId == 0).instance;
            _host.frame();
            Assert.True(door.activeSelf);
            Assert.NotEmpty(door.transform.Find("timer/text").GetComponent<UnityEngine.UI.Text>().text);

            door.GetComponent<DoorData>().doorClicked(false, new PointerEventData(null), null);

            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(StartLevelWindow)) != null));
            // Three keys on the screen and in the saved player, and the devices the dishes need:
            // both sides charge the level's one price.
            Server.LocalServer.instance.user.setKeys(3);
            var user = app.Game.instance.user;
            user.update(JsonMapper.ToObject("{\"i\":{\"20007\":{\"c\":1},\"10050\":{\"c\":1}}}"));
            int gold = user.gold;
            ((StartLevelModel)_ui.findWindow(typeof(StartLevelWindow)).model).play(new XmlNode[0], new XmlNode[0]);
            Assert.True(_host.runUntil(() => user.gold != gold || user.starKeys != 3));
            Assert.Equal((gold, 1), (user.gold, user.starKeys));
            Assert.Equal((gold, 1), (Server.LocalServer.instance.user.getGold(), Server.LocalServer.instance.user.getKeys()));
        }

        [Fact]
        public void ASlotBoughtAtTheGateFillsOneSlotAndCostsFive()
        {
            // Gate 0 (level 14) with one friend slot of three filled; the list of gate 1 stays as it is.
            var view = startToMap(15, 0, 2, "[]");
            app.Game.instance.user.unlocks = new[] { JsonMapper.ToObject("{\"14\":[\"1\",\"0\",\"0\"]}"), JsonMapper.ToObject("{\"18\":[\"0\",\"0\",\"0\"]}") };
            app.Game.instance.user.money = 10;
            _host.runUntil(() => false, 2);

            view.GetComponentInChildren<UnlockLocationData>().GetComponentInChildren<ClickReciever>().onClick.Invoke(false, new PointerEventData(null), null);
            var window = _ui.findWindow(typeof(UnlockEpisodeWindow));
            Assert.NotNull(window);
            _host.runUntil(() => false, 2);
            ((UnlockEpisodeView)window.view).friendSlots[1].GetComponent<OneSlotForFriendView>().buyPosition();

            Assert.True(_host.runUntil(() => app.Game.instance.user.money == 5));
            Assert.Equal("[\"1\",\"1\",\"0\"]", app.Game.instance.user.unlocks[0]["14"].ToJson());
            Assert.Equal("[\"0\",\"0\",\"0\"]", app.Game.instance.user.unlocks[1]["18"].ToJson());
        }

        [Fact]
        public void APassedChefHelperOpensTheGiftWindowAndItsRewardIsCredited()
        {
            // Chef 0 gives 200 gold and 5 energy after level 14; its reward not yet taken.
            var view = startToMap(15, 0, 2, "[]", ",\"ch\":[{\"s\":0,\"i\":0}]");
            int gold = app.Game.instance.user.gold;
            var chef = view.GetComponentInChildren<ChefInMap>();

            var chefView = chef.GetComponentInChildren<ChefInMapView>();
            chefView.OnClickHandler(false, new PointerEventData(null), null);
            // The stand-in plays no clips: the gift box clip's last event, as Unity sends it.
            chefView.OnEnterFrame("gift_box_open_complete");
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(TChiefBonusWindow)) != null));
            ((GiftFromFriendsView)_ui.findWindow(typeof(TChiefBonusWindow)).view).getPressed();

            Assert.True(_host.runUntil(() => app.Game.instance.user.gold == gold + 200));
        }

        [Fact]
        public void ChoosingAChapterInTheListScrollsTheMapToIt()
        {
            startToMap(2, 0);
            var navigator = _host.container.Resolve<TMapNavigator>();
            var window = _ui.showWindow(typeof(TMapScrolling));
            _host.runUntil(() => false, 2);
            var items = window.view.getGameObject().GetComponentsInChildren<MapScrollingItemView>().Where(i => i.gameObject.activeSelf).ToList();
            Assert.Equal(31, items.Count);
            Assert.NotNull(items[3].transform.Find("_locationImage").GetComponent<UnityEngine.UI.Image>().sprite);

            items[3].goToButtonPressed();

            Assert.Null(_ui.findWindow(typeof(TMapScrolling)));
            Assert.Equal(3, navigator.currentMapId);
            // The old page is destroyed after the new one is built; the new one stays the map view.
            _host.frame();
            Assert.Equal(navigator.currentMap.locations[0].id, TMapView.instance.doors.First(d => !d.isBonus).locationId);
        }

        [Fact]
        public void TheTopBarShowsTheCurrenciesAndEnergyFollowsGoldAndItsEnergyButtonOpensTheEnergyShop()
        {
            startToMap(2, 0);
            var user = app.Game.instance.user;
            Func<string, string> shown = path => TUpPanel.instance.transform.Find(path).GetComponent<UnityEngine.UI.Text>().text;
            Assert.Equal(user.money.ToString(), shown("_moneyCountText"));
            Assert.Contains(user.energy.ToString(), shown("_energyPanel/_energyText"));

            user.gold += 300;
            Assert.Equal(user.gold.ToString(), shown("_goldCountText"));

            TUpPanel.instance.buyEnergyPressed();
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(TBuyEnergy)) != null));
        }

        [Fact]
        public void TheTopBarsEnergyRisesOnceTheRefillTimeHasPassed()
        {
            // 40 of 50, the last refill one and a half refill times ago on the device's clock.
            int last = new Engine.Time.Time().unixTimeStamp() - Server.ServerConfig.ENERGY_RESTORE_TIME * 3 / 2;
            LocalDataManager.asyncDataUpdate("u", "e", new System.Collections.Generic.Dictionary<string, object> { { "e", 40 }, { "et", last } });

            startToMap(2, 0);
            _host.runUntil(() => false, 2);

            Assert.Equal("41", TUpPanel.instance.transform.Find("_energyPanel/_energyText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(41, (int)(JsonData)LocalDataManager.getDataByKey("u", "e"));
            Assert.Equal(last + Server.ServerConfig.ENERGY_RESTORE_TIME, (int)(JsonData)LocalDataManager.getDataByKey("u", "et"));
        }

        [Fact]
        public void TheDownPanelsTasksButtonListsTheMapsTasks()
        {
            startToMap(2, 0);

            Assert.Empty(errorsLoggedBy(() => ui.TDownPanelView.instance.tasksButtonPressed()));

            Assert.Equal(3, _ui.findWindow(typeof(WinTasksPopupWindow)).view.getGameObject().GetComponentsInChildren<WinTaskItemView>().Length);
        }

        [Fact]
        public void TheDownPanelsGiftsButtonOpensTheGiftWindow()
        {
            startToMap(2, 0);

            ui.TDownPanelView.instance.giftsButtonPressed();

            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(GiftWindow)) != null));
            // Connecting from the window lists the friends who play.
            Facebook.Unity.FB.account = new Facebook.Unity.FacebookUser { id = "555001", first_name = "Ann" };
            foreach (var id in new[] { "555002", "555003" })
            {
                Facebook.Unity.FB.friends.Add(new Facebook.Unity.FacebookUser { id = id, first_name = "Bob" });
                _host.server.setProgress(id, "{\"p\":{\"m\":[{\"g\":3}],\"c\":1,\"bm\":{}}}");
            }
            var view = (GiftWindowView)_ui.findWindow(typeof(GiftWindow)).view;
            _host.frame();
            view.connectFbPressed();
            Assert.True(_host.runUntil(() => view.GetComponentsInChildren<GiftFriendItemView>().Length == 2));

            // A later friends update lists them once again.
            WindowModelHelper.safeCall(_host.container.Resolve<ui.ITFriends>().OnChanged, "friendsUpdated", true);
            _host.frame();
            Assert.Equal(2, view.GetComponentsInChildren<GiftFriendItemView>().Length);
        }
    }
}
