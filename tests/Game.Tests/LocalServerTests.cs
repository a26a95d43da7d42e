/*
 * Runs the local game server through the server facade and checks what each request leaves in the
 * saved player data. The constructor builds a Zenject container with the project's bindings, loads
 * the game XML, then passes the container to the local server's init before the facade is
 * resolved. Each test sends a request through call, which pumps the player loop until the reply or
 * error callback runs, and then reads the player JSON that PlayerPrefs holds under
 * LocalDataManager.AI_KEY. Some tests drive SLevelLocation directly and save through the static
 * LocalServer.instance, which Dispose clears. ProgressMergeGameTests runs the whole game in a
 * GameHost instead.
 */
using System;
using Engine;
using Engine.Cache;
using Engine.Net;
using Engine.Time;
using LitJson;
using Net;
using Server;
using UnityEngine;
using Customization.restaurant;
using Xmls;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    ///     The local game server as ProjectInstaller binds it, reached through the server facade,
    ///     with the game's data from src/Resources and the player data in PlayerPrefs.
    /// </summary>
    public class LocalServerTests : TestBase
    {
        /// <summary>
        /// Most frames call pumps while waiting for a callback; a request that never answers stops
        /// the wait after this many frames.
        /// </summary>
        private const int MAX_FRAMES = 600;

        /// <summary>
        /// xUnit builds a new test class instance for each test, so every test gets a fresh
        /// container and fresh singletons.
        /// </summary>
        private readonly DiContainer _container = new DiContainer();
        private readonly IServerFacade _facade;

        public LocalServerTests()
        {
            // CoroutineHost is a component, so it is created on a new GameObject named "project".
            _container.Bind<ICoroutineHost>().To<CoroutineHost>().FromNewComponentOn(new GameObject("project")).AsSingle();
            _container.Bind<ILog>().To<Log>().AsSingle();
            _container.Bind<ITime>().To<Engine.Time.Time>().AsSingle();
            // The resource manager is bound as a ready instance, built with the same arguments
            // that LocalizationAndDataTests uses.
            _container.Bind<IResourceManager>().FromInstance(new ResourceManager("config/resourceManager.json", "", new ResourceLoader(), null, new Log()));
            _container.Bind<IFileCache>().To<FileCache>().AsSingle().WithArguments(string.Empty);
            _container.Bind<IXmlsAdapter>().To<XmlsAdapter>().AsSingle();
            _container.Bind<GameXmlWrapper>().AsSingle();
            _container.Bind<OffersXmlWrapper>().AsSingle();
            _container.Bind<TournamentXmlWrapper>().AsSingle();
            _container.Bind<IURLRequestExecutor>().To<URLRequestExecutor>().AsSingle().WithArguments(true);
            _container.Bind<IHTTPService>().To<HTTPService>().AsSingle();
            _container.Bind<IServerFacade>().To<ServerFacade>().AsSingle();
            // LogManager comes from a component on a newly instantiated "logManager" prefab
            // resource.
            _container.Bind<LogSupport.LogManager>().FromComponentInNewPrefabResource("logManager").AsSingle();
            _container.Bind<LogSupport.LogCodec>().To<LogSupport.LogCodecText>().AsTransient();
            _container.Bind<LogSupport.SendLogController>().AsSingle();
            // A new logger is created for each resolve that asks for the id "fullLogsLogger", and
            // each one gets "logs" as its argument.
            _container.Bind<LogSupport.Logger>().WithId("fullLogsLogger").AsTransient().WithArguments("logs");
            _container.Bind<ILocalServer>().To<LocalServer>().AsSingle();

            // The steps run in this order: load the game data, init the local server with the
            // container, then resolve the facade.
            _container.Resolve<GameXmlWrapper>().load();
            _container.Resolve<ILocalServer>().init(_container);
            _facade = _container.Resolve<IServerFacade>();
        }

        public override void Dispose()
        {
            // LocalServer.instance is static and outlives the container, so it is cleared here
            // before the next test builds its own server.
            LocalServer.instance = null;
            base.Dispose();
        }

        [Fact]
        public void LevelStartAndCompleteChangeTheSavedPlayer()
        {
            JsonData started = call((ok, error) => _facade.levelStart(ok, error, "0", "", false, "guid"));
            // Level 0 costs 5 of the 50 energy.
            Assert.Equal(45, (int)started["u"]["e"]);
            // saved() reads PlayerPrefs, so this checks the value that was stored and not only the
            // reply.
            Assert.Equal(45, (int)saved()["u"]["e"]);

            // The level id is "0" and the score is 30, and the same 30 appears as "c" in the JSON
            // string. The asserts below follow it into gold (2200 + 30) and into t.0.1.c.
            JsonData completed = call((ok, error) => _facade.levelComplete(ok, error, "0", 30, true, "{\"0\":{\"1\":{\"c\":30,\"s\":0}}}",
                false, "{\"900\":3}", 0, 0));

            Assert.Equal(3, (int)completed["s"]);
            JsonData player = saved();
            Assert.Equal(2200 + 30, (int)player["u"]["g"]);
            Assert.Equal(3, (int)player["u"]["k"]);
            // The level's bonus of the first win.
            Assert.Equal(5, (int)player["u"]["m"]);
            Assert.Equal(3, (int)player["p"]["m"][0]["s"]);
            Assert.Equal(1, (int)player["p"]["c"]);
            Assert.Equal(30, (int)player["t"]["0"]["1"]["c"]);
            // This is a static flag, so it stays set after the request ends.
            Assert.True(LocalDataManager.progressDataChanged);
        }

        [Fact]
        public void ItemBoughtIsInTheInventoryAndPaid()
        {
            call((ok, error) => _facade.itemsBuy(ok, error, "202"));

            // Booster 202 (gold 300, pack 1): the player had 1.
            JsonData player = saved();
            Assert.Equal(2, (int)player["i"]["202"]["c"]);
            Assert.Equal(2200 - 300, (int)player["u"]["g"]);
            // The server's in-memory items must match what was saved.
            Assert.Equal(2, (int)LocalServer.instance.items["202"]["c"]);
        }

        [Fact]
        public void EnergyBoughtFillsUpForMoneyPerMissingPointAndStaysOutOfTheInventory()
        {
            // The player starts with 40 energy and 20 money. Filling up to 50 costs 10 at 1 each,
            // which leaves 10 money.
            setPlayer("{\"u\":{\"e\":40,\"et\":" + now() + ",\"m\":20}}");

            call((ok, error) => _facade.itemsBuy(ok, error, SItem.ITEM_ENERGY, true));

            // 10 missing points at 1 money each.
            JsonData player = saved();
            Assert.Equal(50, (int)player["u"]["e"]);
            Assert.Equal(10, (int)player["u"]["m"]);
            Assert.False(player["i"].ContainsKey(SItem.ITEM_ENERGY));
        }

        [Fact]
        public void OpenChestGivesItsRewardOnce()
        {
            // One chest entry, id 0, with s set to 1. The test checks that s becomes 2 after the
            // reward.
            setPlayer("{\"p\":{\"ce\":[{\"i\":0,\"t\":30,\"s\":1}]}}");

            call((ok, error) => _facade.getChestReward(ok, error, 0));
            // The second request must add nothing: gold rises by 300 only once.
            call((ok, error) => _facade.getChestReward(ok, error, 0));

            // Chest 0 holds 300 gold.
            JsonData player = saved();
            Assert.Equal(2200 + 300, (int)player["u"]["g"]);
            Assert.Equal(2, (int)player["p"]["ce"][0]["s"]);
        }

        [Fact]
        public void ChefHelpGivesItsRewardOnce()
        {
            // Chef 0 is received in the new player's data; chef 1 gives 200 gold, 5 energy and a 202.
            call((ok, error) => _facade.getChiefReward(ok, error, 0));
            call((ok, error) => _facade.getChiefReward(ok, error, 1));
            // The repeated request for chef 1 must not pay again. Gold, energy and the 202 count
            // each show a single reward.
            call((ok, error) => _facade.getChiefReward(ok, error, 1));

            JsonData player = saved();
            Assert.Equal(2200 + 200, (int)player["u"]["g"]);
            Assert.Equal(50 + 5, (int)player["u"]["e"]);
            Assert.Equal(2, (int)player["i"]["202"]["c"]);
            Assert.Equal(SBaseProgress.CHIEFSHELP_STATUS_RECEIVED, (int)player["p"]["ch"][1]["s"]);
        }

        [Fact]
        public void LevelReplayedKeepsTheBestResultAndGivesTheBonusOnce()
        {
            // This calls the level's complete directly, without the facade or the frame loop. The
            // change reaches PlayerPrefs only after user.save().
            SLevelLocation level = new SLevelLocation();
            level.complete(0, 30, null, "{}", true);
            // Replaying with 15 keeps the best result of 30 and 3 stars. The first-win bonus (m =
            // 5) and the level count (c = 1) are not given again.
            level.complete(0, 15, null, "{}", true);
            LocalServer.instance.user.save();

            Assert.Equal(1, level.getGivenStars());
            JsonData player = saved();
            Assert.Equal(3, (int)player["p"]["m"][0]["s"]);
            Assert.Equal(30, (int)player["p"]["m"][0]["g"]);
            Assert.Equal(1, (int)player["p"]["c"]);
            Assert.Equal(5, (int)player["u"]["m"]);
            // Each win stars the chest of levels 0-14.
            Assert.Equal(3, (int)player["p"]["ce"][0]["t"]);
        }

        [Fact]
        public void LevelLostKeepsTheLevelToReach()
        {
            // The last argument is false, so this is a loss: there are no stars, c stays 0 and no
            // bonus is given.
            new SLevelLocation().complete(0, 30, null, "{}", false);
            LocalServer.instance.user.save();

            JsonData player = saved();
            Assert.Equal(0, (int)player["p"]["m"][0]["s"]);
            Assert.Equal(0, (int)player["p"]["c"]);
            Assert.Equal(0, (int)player["u"]["m"]);
        }

        [Fact]
        public void UnlimitedEnergyStartsALevelForFree()
        {
            // ie is set one hour (3600 s) after now.
            setPlayer("{\"u\":{\"ie\":" + (now() + 3600) + "}}");

            // Starting the level directly leaves energy at the full 50.
            new SLevelLocation().start(0, "");
            LocalServer.instance.user.save();

            Assert.Equal(50, (int)saved()["u"]["e"]);
        }

        [Fact]
        public void DefaultFlashVarsGiveTheMergeSettings()
        {
            // FlashVars is built by hand from a fresh clock and guid provider, without the
            // container.
            var flashVars = new FlashVars(new Engine.Time.Time(), new Engine.Guid.UserGuidProvider());

            // getVar returns an object, so the value is compared through its ToString.
            Assert.Equal("30", flashVars.getVar(FlashVars.SECONDS_TO_MARGE_PROGRESS).ToString());
            Assert.Equal("1", flashVars.getVar(FlashVars.MERGE_AFTER_LVL_END).ToString());
        }

        /// <summary>
        /// The ok callback casts its data to JsonData. The test fails on any error. If neither
        /// callback runs within MAX_FRAMES frames, the method returns null and the caller's
        /// indexing throws.
        /// </summary>
        private JsonData call(Action<Action<object>, Action<string>> request)
        {
            JsonData reply = null;
            string failure = null;
            request(data => reply = (JsonData)data, error => failure = error);
            PlayerLoop.RunUntil(() => reply != null || failure != null, MAX_FRAMES);
            Assert.Null(failure);
            return reply;
        }

        private static JsonData saved()
        {
            // The stored player JSON wraps the player object in a "response" field.
            return JsonMapper.ToObject(PlayerPrefs.GetString(LocalDataManager.AI_KEY))["response"];
        }

        /// <summary>
        /// Writes player data over the new player's and lets the local server read it.
        /// </summary>
        private static void setPlayer(string json)
        {
            // Passes true as updateAi's second argument.
            LocalDataManager.updateAi(JsonMapper.ToObject(json), true);
        }

        private static int now()
        {
            // The current Unix time in seconds, from the game's own clock.
            return new Engine.Time.Time().unixTimeStamp();
        }
    }

    /// <summary>
    ///     The progress merge in the running game (GameHost), through SyncProgressManager.
    /// </summary>
    public class ProgressMergeGameTests : TestBase
    {
        [Fact]
        public void ProgressMergeSendsTheChangedProgressAndTakesTheReturnedUserData()
        {
            // GameHost starts the whole game in the test folder from TestBase and is disposed when
            // the block ends.
            using (var host = new GameHost(_folder))
            {
                var ui = host.container.Resolve<IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(Kitchen.TComicsWindow)) != null));
                bool bought = false;
                // The purchase changes the local progress, so the merge has something to send. No
                // error callback is given.
                host.container.Resolve<IServerFacade>().itemsBuy(_ => bought = true, null, "202");
                Assert.True(host.runUntil(() => bought));
                host.server.setUserDataForNextSync("{\"u\":{\"g\":5000},\"i\":{\"206\":{\"c\":4}}}");

                // A login fetches the flash vars; their update starts SyncProgressManager's merge.
                Facebook.Unity.FB.account = new Facebook.Unity.FacebookUser { id = "1001", first_name = "Ann" };
                try
                {
                    host.container.Resolve<Social.ISocialManager>().login(_ => { });
                    // The wait ends only once the returned gold has reached the local server.
                    Assert.True(host.runUntil(() => LocalServer.instance.user.getGold() == 5000));
                }
                finally
                {
                    // FB's account is static; resetting it in finally keeps the login out of later
                    // tests even when the wait fails.
                    Facebook.Unity.FB.LogOut();
                    Facebook.Unity.FB.account = null;
                }

                JsonData sent = JsonMapper.ToObject(host.server.progressOf("1001"));
                // The progress that was sent still holds 1900 gold, which is 2200 minus the 300
                // the 202 cost, with two 202 items.
                Assert.Equal(1900, (int)sent["u"]["g"]);
                Assert.Equal(2, (int)sent["i"]["i"]["202"]["c"]);
                JsonData saved = JsonMapper.ToObject(PlayerPrefs.GetString(LocalDataManager.AI_KEY))["response"];
                // The other user fields stay; the inventory is replaced.
                Assert.Equal(50, (int)saved["u"]["e"]);
                // The saved inventory holds only what the server returned, so the bought 202 is
                // gone.
                Assert.False(saved["i"].ContainsKey("202"));
                Assert.Equal(4, (int)LocalServer.instance.items["206"]["c"]);
                Assert.Equal(5000, (int)((JsonData)LocalDataManager.getProgress())["u"]["g"]);
            }
        }
    }
}
