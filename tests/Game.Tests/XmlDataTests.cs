/*
 * Checks the game's XML wrappers against the shipped data by running each wrapper over one
 * FileCache built on a ResourceManager. xUnit builds a fresh class instance per test, so the
 * constructor loads GameXmlWrapper again every time. Some tests cross-check sections against each
 * other (maps, locations, recipes, tutorial steps, kitchen prefabs). Others override a file with
 * setText or deleteFile and must then call load again for the wrapper to see the change. Offer and
 * action lookups read a FixedTime clock that a test can move after loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Customization.restaurant;
using Engine;
using Engine.Cache;
using Engine.Time;
using LitJson;
using UnityEngine;
using utils;
using Xmls;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    ///     The XML wrappers over the data shipped in src/Resources, read through the file cache as
    ///     ProjectInstaller binds them.
    /// </summary>
    public class XmlDataTests : TestBase
    {
        private readonly IResourceManager _resourceManager = new ResourceManager("config/resourceManager.json", "", new ResourceLoader(), null, new Log());
        private readonly FileCache _fileCache;
        private readonly GameXmlWrapper _gameXml;

        public XmlDataTests()
        {
            // Every wrapper a test builds shares this cache, so text set on it is what the next
            // load of any wrapper reads.
            _fileCache = new FileCache(string.Empty, _resourceManager);
            _gameXml = new GameXmlWrapper(_fileCache, new XmlsAdapter());
            // Queries need this load first; GameItemsAreFoundById uses the wrapper with no further
            // load.
            _gameXml.load();
        }

        [Fact]
        public void GameItemsAreFoundById()
        {
            Assert.Equal("0", _gameXml.getItem(999).attrAsString("count"));
            Assert.Equal("continuation", _gameXml.getItem(201).Name);
            // Id 204 is missing from getItem yet found by getIngameItem, so the two lookups search
            // different sets of items.
            Assert.Null(_gameXml.getItem(204));
            Assert.Equal("6", _gameXml.getIngameItem(204).attrAsString("level"));

            List<XmlNode> prods = _gameXml.getItemsOfType("prod");
            Assert.Contains(prods, x => x.attrAsInt("id") == 88 && x.attrAsInt("recovery") > 0);
            Assert.DoesNotContain(prods, x => x.Name != "prod");
            // Only reference inequality is asserted: passing true yields a different first node
            // object than the default call.
            Assert.NotSame(prods[0], _gameXml.getItemsOfType("prod", true)[0]);

            // Assert.Equal on sequences compares order too, so 202 must come before 206.
            Assert.Equal(new[] { 202, 206 }, _gameXml.getItemsWithTypeAttribute("boost").Select(x => x.attrAsInt("id")));
        }

        [Fact]
        public void EachMapHasItsLocationsFloorsAndHelpers()
        {
            XmlNode map = _gameXml["maps"].findChild(x => x.attrAsInt("id") == 1);
            int from = map.attrAsInt("locationsfrom");
            // A map's locationsfrom attribute is itself a location id, and getLocation takes that
            // id as a string.
            Assert.Equal(from, _gameXml.getLocation(from.ToString(), false).attrAsInt("id"));
            Assert.NotNull(_gameXml.getLocation(from.ToString(), false)["mans"].findChild(x => x.Name == "man"));
            // An unknown id gives null rather than throwing.
            Assert.Null(_gameXml.getLocation("900", false));
            // The boolean switches which node set is searched: location 0 with true has an
            // openingLevel of 4.
            Assert.Equal(4, _gameXml.getLocation("0", true).attrAsInt("openingLevel"));

            // The adapter splits each map into two floors: map 1 (4 locations) gives floors 2 and 3.
            Assert.Equal(2, map.attrAsInt("floorsFrom"));
            XmlNode floor3 = _gameXml["floors"].findChild(x => x.attrAsInt("id") == 3);
            Assert.Equal(from + 3, floor3.attrAsInt("minLevel"));
            // Thirty-one maps (ids 0 to 30, as walked below) at two floors each give 62 floors.
            Assert.Equal(62, _gameXml["floors"].ChildNodes.Count);
        }

        [Fact]
        public void ChestRewardsAreWrappedInASubChest()
        {
            XmlNode sub = _gameXml.getSubChest(0, 0);
            XmlNode reward = sub.getChildrenOfType("reward")[0];
            // Comparing tuples checks the reward id and count in a single assertion.
            Assert.Equal(("gold", 300), (reward.attrAsString("id"), reward.attrAsInt("count")));
            // Sub-chest index 1 of chest 0 is null, so that chest has exactly one sub-chest.
            Assert.Null(_gameXml.getSubChest(0, 1));
        }

        [Fact]
        public void EveryLevelCanBeCookedFromTheGameData()
        {
            // Products are keyed by their id attribute string, which is the form recipe and guest
            // ids take below.
            var products = _gameXml.getItemsOfType("prod").asDictionary("id");
            // Regular and bonus levels both go through the same checks.
            var locations = _gameXml["locations"].getChildrenAsList().Concat(_gameXml["bonusLevels"].getChildrenAsList());
            foreach (XmlNode location in locations)
            {
                var recipes = location["recipes"].getChildrenOfType("prod").Select(x => x.attrAsString("id")).ToList();
                Assert.NotEmpty(recipes);
                Assert.NotNull(location["premium"]);
                foreach (XmlNode guest in location["mans"].getChildrenAsList())
                {
                    // Each guest's id must name a dish in the location's own recipe list.
                    Assert.Contains(guest.attrAsString("id"), recipes);
                }
                foreach (string id in recipes)
                {
                    assertCookable(products, id);
                }
            }
        }

        [Fact]
        public void TheKitchenOfEveryMapHoldsTheClipsOfItsIngredientsAndDevices()
        {
            // Distinct ensures a kitchen prefab shared by several maps is parsed only once.
            var kitchens = _gameXml["maps"].getChildrenAsList().Select(x => x.attrAsString("kitchenID")).Distinct();
            var names = new List<string>();
            foreach (string kitchen in kitchens)
            {
                // The prefab is read as JSON straight from the resources root, outside the file
                // cache, at game/level{kitchenID}.prefab.
                JsonData fields = JsonMapper.ToObject(File.ReadAllText(Path.Combine(Resources.rootPath, "game", "level" + kitchen + ".prefab")))["fields"];
                foreach (string layer in new[] { "BackLayer", "FrontLayer" })
                {
                    foreach (JsonData child in fields[layer]["children"])
                    {
                        // Names from every kitchen go into a single list, so a clip passes if any
                        // kitchen holds it.
                        names.Add((string)child["name"]);
                    }
                }
            }

            Assert.Contains(names, n => n.Contains("_100_"));
            // Prod 0 is the burned dish a device leaves, no ingredient of the kitchen.
            foreach (XmlNode prod in _gameXml.getItemsOfType("prod").Where(x => x.attrAsInt("recovery") == 0 && x.attrAsInt("id") != 0))
            {
                XmlNode recipe = prod["recipes"];
                if (recipe == null)
                {
                    // A product without recipes must have a clip named exactly "item" plus its id,
                    // e.g. id 5 needs "item5".
                    Assert.Contains("item" + prod.attrAsString("id"), names);
                }
                else
                {
                    // A cooked product needs a clip with its recipe's item id between underscores.
                    Assert.Contains(names, n => n.Contains("_" + recipe["item"].attrAsString("id") + "_"));
                }
            }
        }

        [Fact]
        public void MapsCoverEveryLocationOnceWithAPostAndAnUnlockAtTheirEnd()
        {
            int next = 0;
            // next holds the expected first location of each map: map N must start one past map
            // N-1's locationsto, so the ranges touch without gaps or overlaps.
            for (int id = 0; id < 31; id++)
            {
                XmlNode map = _gameXml["maps"].findChild(x => x.attrAsInt("id") == id);
                Assert.Equal(next, map.attrAsInt("locationsfrom"));
                next = map.attrAsInt("locationsto") + 1;
                // The helps id carries a trailing comma, which is trimmed before matching a
                // chiefshelp entry.
                Assert.NotNull(_gameXml["chiefshelp"].findChild(x => x.attrAsString("id") == map["helps"].attrAsString("id").TrimEnd(',')));
                Assert.All(map["tasks"].attrAsString("id").Split(','), t => Assert.NotNull(_gameXml["tasks"].findChild(x => x.attrAsString("id") == t)));
                // Each map's post level must lie within that map's own location range.
                Assert.InRange(_gameXml["posts"].findChild(x => x.attrAsInt("id") == id).attrAsInt("level"), map.attrAsInt("locationsfrom"), next - 1);
                // The last map, id 30, has no unlock, matching the 30 unlock entries checked after
                // the loop.
                if (id < 30)
                {
                    Assert.Equal(next - 1, _gameXml["unlocks"].findChild(x => x.attrAsInt("id") == id).attrAsInt("level"));
                }
            }
            // After the last map, next equals the location count, so the maps cover every
            // location.
            Assert.Equal(next, _gameXml["locations"].ChildNodes.Count);
            Assert.Equal(30, _gameXml["unlocks"].ChildNodes.Count);
        }

        [Fact]
        public void EachTutorialCheckpointStartsASequenceThatClosesIt()
        {
            XmlNode tutorial = _gameXml["tutorial"];
            // The root's checkPoint attribute lists every checkpoint, comma-separated.
            foreach (string checkPoint in tutorial.attrAsString("checkPoint").Split(','))
            {
                XmlNode step = tutorial.findChild(x => x.attrAsString("checkPoint") == checkPoint);
                // Steps are followed until one sets hideTutorial; every step on the way, and the
                // closing one, must carry the checkpoint as its label.
                while (step.attrAsInt("hideTutorial") == 0)
                {
                    Assert.Equal(checkPoint, step.attrAsString("label"));
                    // float.Parse runs when Count is evaluated, so a chiefShift value that does
                    // not parse fails the step.
                    Assert.Equal(2, step.attrAsString("chiefShift").Split(',').Select(float.Parse).Count());
                    // A positive to attribute jumps to that step; otherwise the walk moves to the
                    // next step number.
                    int id = step.attrAsInt("to") > 0 ? step.attrAsInt("to") : step.attrAsInt("step") + 1;
                    step = tutorial.findChild(x => x.attrAsInt("step") == id);
                }
                Assert.Equal(checkPoint, step.attrAsString("label"));
            }
        }

        [Fact]
        public void MultishapeDishesAreGroupedByTheirShape()
        {
            // The minimal game.xml still includes empty maps and chests elements next to items.
            _fileCache.setText("game.xml", "<game><maps/><chests/><items>"
                + "<prod id=\"60\"><multishape id=\"1\"/></prod><prod id=\"61\"><multishape id=\"1\"/></prod><prod id=\"62\"/>"
                + "</items></game>");
            _gameXml.load();
            // The grouping is built from the nodes that load just read, so it has to run after
            // load.
            _gameXml.initMultishapeItems();

            // The dictionary maps product id to shape id; prod 62, which has no multishape child,
            // is left out.
            Assert.Equal(new Dictionary<int, int> { { 60, 1 }, { 61, 1 } }, _gameXml.getMultishapeItems);
        }

        [Fact]
        public void PaymentsAreFoundByStoreIdAndOfferId()
        {
            var payments = new PaymentsXmlWrapper(_fileCache);
            // Before load no payments are available, and getPayments returns null.
            Assert.Null(payments.getPayments());
            payments.load();

            Assert.Equal("13", payments.getPaymentByPurchaseId("kitchen.energy100").attrAsString("id"));
            // An older purchase id resolves to the same payment id as its offer.
            Assert.Equal("1010", payments.getPaymentByPurchaseId("kitchen.offer1010old").attrAsString("id"));
            Assert.Null(payments.getPaymentByPurchaseId("kitchen.unknown"));
            Assert.Equal("kitchen.offer1004", payments.getOfferById("1004").attrAsString("purchase_id"));

            // The energy window shows exactly two of packs 14-17, and the VIP window a subscription.
            var packs = new[] { "14", "15", "16", "17" }.Select(id => payments.paymentsXml().findChild(x => x.attrAsString("id") == id));
            // A pack counts as shown when its status is anything other than "0".
            Assert.Equal(2, packs.Count(x => x.attrAsString("status") != "0"));
            Assert.Contains(payments.getPayments(), x => x.attrAsString("type") == "subscription" && x.attrAsString("purchase_type") == "c");
        }

        [Fact]
        public void TheActiveActionsAreTheOffersOnSaleAtThatTime()
        {
            // The clock is read on each getActiveActionsList call, so moving now after load
            // changes the result.
            var clock = new FixedTime();
            var offers = new OffersXmlWrapper(_fileCache, clock);
            offers.load();

            clock.now = 1600000000;
            JsonData active = offers.getActiveActionsList();
            // Keys are compared in order.
            Assert.Equal(new[] { "1000", "1001", "1002" }, active.Keys);
            Assert.Equal(9.99, (double)active["1000"]["p"]);
            Assert.Equal(212, (int)active["1000"]["r"]["1"]["money"]);

            clock.now = 1519650084;
            active = offers.getActiveActionsList();
            // At this earlier moment offer 1003 is on sale as well as the three above.
            Assert.Equal(new[] { "1000", "1001", "1002", "1003" }, active.Keys);
            Assert.Equal(75, (int)active["1003"]["d"]);
            Assert.Equal(5, (int)active["1003"]["r"]["2"]["202"]);

            clock.now = 2000000000;
            // Past every end time, and below before any start, no offer is active.
            Assert.Equal(0, offers.getActiveActionsList().Count);
            clock.now = 1400000000;
            Assert.Equal(0, offers.getActiveActionsList().Count);
            Assert.Equal("10", offers.getOffer("1010").attrAsString("window_time_active"));
        }

        [Fact]
        public void AnActionStartsAfterItsStartTime()
        {
            var clock = new FixedTime { now = 1519650000 };
            var actions = new ActionsXmlWrapper(_fileCache, clock);
            actions.load();

            // The result is start time minus now: 84 here puts action 105's start at 1519650084,
            // the moment used in the offers test.
            Assert.Equal(84, actions.getTimeToStartAction("105"));
            Assert.Equal("100", actions.getAction("105")["reward"].attrAsString("money"));
            // An action that has already started gives a negative value.
            Assert.True(actions.getTimeToStartAction("1") < 0);
        }

        [Fact]
        public void EachLanguageOfferedHasItsTexts()
        {
            var langs = new LangsXmlWrapper(_fileCache);
            langs.load();

            var types = langs.getLangs().Select(x => x.attrAsString("type")).ToList();
            Assert.Equal(new[] { "en_US", "ru_RU" }, types);
            // The texts file takes the part of the type before the underscore: en_US needs
            // config/texts_en.json.
            Assert.All(types, t => Assert.True(_fileCache.containsFile("config/texts_" + t.Split('_')[0] + ".json")));
        }

        [Fact]
        public void SpecialOffersTournamentAndBannersAreRead()
        {
            var special = new SpecialOffersWrapper(_fileCache);
            var tour = new TournamentXmlWrapper(_fileCache);
            var banners = new BannersXmlWrapper(_fileCache);
            special.load();
            tour.load();
            banners.load();

            Assert.Equal(2, (int)special.getNextBenefitData()["bn"]["c"]);
            Assert.True(special.getLottery()["cohorts"]["cohort"]["rewards"].getChildrenOfType("reward").Count >= 4);
            Assert.True(tour.getTourAttribute("end_time") > tour.getTourAttribute("start_time"));
            Assert.Single(banners.getBanners());

            // An empty spOffer document still yields a "bn" entry, only with no children.
            _fileCache.setText("spOffer.xml", "<spOffer/>");
            special.load();
            Assert.Equal(0, special.getNextBenefitData()["bn"].Count);
        }

        [Fact]
        public void LoadReadsTheFileTheDataUpdaterKeepsUntilItIsRestored()
        {
            var offers = new OffersXmlWrapper(_fileCache, new FixedTime());
            // Text set on the cache replaces the shipped offers.xml, so the next load sees only
            // offer 2000.
            _fileCache.setText("offers.xml", "<offers><offer id=\"2000\" price=\"1\"/></offers>");
            offers.load();
            Assert.Equal("1", offers.getOffer("2000").attrAsString("price"));
            Assert.Null(offers.getOffer("1000"));

            // What DataUpdater.restoreAll does for each of its files.
            _fileCache.deleteFile("offers.xml");
            // Once the override is deleted, load falls back to the shipped file, bringing back
            // offer 1000 and dropping 2000.
            offers.load();
            Assert.Null(offers.getOffer("2000"));
            Assert.NotNull(offers.getOffer("1000"));
        }

        /// <summary>
        /// Recurses through recipe ingredients: every product reached must exist, and a recipe's
        /// item id must resolve with getItem. Products without recipes end the recursion.
        /// </summary>
        private void assertCookable(Dictionary<string, XmlNode> products, string id)
        {
            Assert.True(products.ContainsKey(id), "prod " + id + " is missing");
            XmlNode recipe = products[id]["recipes"];
            if (recipe == null)
            {
                return;
            }
            Assert.NotNull(_gameXml.getItem(recipe["item"].attrAsInt("id")));
            foreach (XmlNode ingredient in recipe.getChildrenOfType("prod"))
            {
                assertCookable(products, ingredient.attrAsString("id"));
            }
        }

        /// <summary>
        /// An ITime whose unix time is the public now field, which a test sets before each call;
        /// getTimer always returns 0.
        /// </summary>
        private sealed class FixedTime : ITime
        {
            public int now;

            public int getTimer()
            {
                return 0;
            }

            public int unixTimeStamp()
            {
                return now;
            }

            public int unixTimeStamp(DateTime date)
            {
                // Seconds since the Unix epoch from the date as given, with no time-zone
                // conversion; 2 January 1970 gives 86400.
                return (int)(date - new DateTime(1970, 1, 1)).TotalSeconds;
            }
        }
    }
}
