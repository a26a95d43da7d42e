using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Models;
using Net;
using Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    ///     The player model (MUser) as the started game builds it from the authorize reply that the
    ///     local server gives from the player data in PlayerPrefs; and the dev console's copy and
    ///     restore of that data through the clipboard.
    /// </summary>
    public class PlayerModelTests : TestBase
    {
        private readonly int _now = new Engine.Time.Time().unixTimeStamp();

        /// <summary>Starts the game until Game has initialized the user with the authorize reply.</summary>
        private static IMUser authorize(GameHost host)
        {
            Assert.True(host.runUntil(() => app.Game.instance != null && app.Game.instance.user != null));
            return app.Game.instance.user;
        }

        private static JsonData reply(GameHost host, Action<IServerFacade, Action<object>, Action<string>> call)
        {
            JsonData result = null;
            call(host.container.Resolve<IServerFacade>(), r => result = (JsonData)r, e => Assert.Fail(e));
            Assert.True(host.runUntil(() => result != null));
            return result;
        }

        [Fact]
        public void ANewPlayerHasTheDefaultLevelCurrenciesEnergyAndItems()
        {
            // A progress copied before any level: the restore at start stores an empty value.
            UniClipboard.SetText("AI_KEY: ");
            using (var host = new GameHost(_folder))
            {
                IMUser user = authorize(host);

                Assert.Equal(0, user.level);
                Assert.Equal(0, user.maxOpenLevelId);
                Assert.Equal((2200, 0, 0), (user.gold, user.money, user.starKeys));
                Assert.Equal((50, 50), (user.energy, user.maxEnergy));
                Assert.Equal(3, user.items.find(1).count);
                Assert.Equal(1, user.items.find(202).count);
                var ui = host.container.Resolve<Engine.IUIManager>();
                Assert.True(host.runUntil(() => ui.findWindow(typeof(Kitchen.TStartScreenWindow)) != null));
            }
        }

        [Fact]
        public void ALevelCompleteReplyChangesStarsAndGoldAndIsAnnounced()
        {
            using (var host = new GameHost(_folder))
            {
                IMUser user = authorize(host);
                var changes = new List<(string, object, object)>();
                user.OnChanged += (field, old, now) => changes.Add((field, old, now));

                user.update(JsonMapper.ToObject("{\"u\":{\"g\":2350},\"p\":{\"m\":[{\"g\":150,\"s\":3}],\"c\":1,\"b\":0}}"));

                Assert.Equal(2350, user.gold);
                Assert.Equal(3, user.getStars(0, 0));
                Assert.Equal(1, user.level);
                Assert.Contains(("gold", (object)2200, (object)2350), changes);
                Assert.Equal(MUser.USER_UPDATE, changes.Last().Item1);
            }
        }

        [Fact]
        public void EnergyRestoresWithTime()
        {
            // 40 of 50, the last restore three and a half restore periods ago.
            int restored = _now - 3 * ServerConfig.ENERGY_RESTORE_TIME - ServerConfig.ENERGY_RESTORE_TIME / 2;
            LocalDataManager.asyncDataUpdate("u", "e", new Dictionary<string, object> { { "e", 40 }, { "et", restored } });
            using (var host = new GameHost(_folder))
            {
                IMUser user = authorize(host);
                Assert.Equal(40, user.energy);

                // Starting level 0 (5 energy) counts the restored energy first.
                user.update(reply(host, (facade, ok, error) => facade.levelStart(ok, error, "0", string.Empty, false, string.Empty)));

                Assert.Equal(40 + 3 - 5, user.energy);
            }
        }

        [Fact]
        public void VipIsActiveOnlyBeforeItsEndDate()
        {
            using (var host = new GameHost(_folder))
            {
                IMUser user = authorize(host);

                user.update(JsonMapper.ToObject("{\"u\":{\"v\":{\"c\":" + (_now + 3600) + "}}}"));
                Assert.True(user.isVipActiveNow);

                user.update(JsonMapper.ToObject("{\"u\":{\"v\":{\"c\":" + (_now - 1) + "}}}"));
                Assert.False(user.isVipActiveNow);
            }
        }

        [Fact]
        public void ProgressCopiedOnOneDeviceStartsTheSamePlayerOnAnother()
        {
            LocalDataManager.asyncDataUpdate("u", "e", new Dictionary<string, object> { { "e", 45 }, { "et", _now } });
            string copiedUrl;
            using (var host = new GameHost(_folder))
            {
                authorize(host);
                host.container.Resolve<ProgressTransfer>().copyProgressToClipboard();
                copiedUrl = host.container.Resolve<FlashVars>().getVar(FlashVars.REQUEST_URL).ToString();
            }
            PlayerLoop.Reset();

            // Another device: its own data folder and server, the copy on its clipboard.
            using (var host = new GameHost(System.IO.Path.Combine(_folder, "other")))
            {
                Assert.Equal(45, authorize(host).energy);
                Assert.Equal(copiedUrl, host.container.Resolve<FlashVars>().getVar(FlashVars.REQUEST_URL).ToString());
            }
        }
    }
}
