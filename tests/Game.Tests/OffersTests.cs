/*
 * Boots the game with changed player data and checks the offer windows it opens. Each test calls
 * startToMap, which merges keys into the default player's "response", stores the result in
 * PlayerPrefs, and starts a GameHost. It then waits until both the start screen and the store
 * product "kitchen.offer1000" are ready, accepts the agreement and starts play. A listener on the
 * store's purchase-failed event collects product ids. The buy tests check the failed id, that the
 * window has closed and that money did not change. Dispose disposes the host only if startToMap
 * created one.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Kitchen;
using LitJson;
using Purchases;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    ///     The offer windows the program opens itself: the first offer from the start windows,
    ///     the top bar's dynamic offer, start offer and buy-again icon. The store answers unpaid.
    /// </summary>
    public class OffersTests : TestBase
    {
        private GameHost _host;
        private IUIManager _ui;
        /// <summary>
        /// Product ids from the store's purchase-failed event, filled by the listener that
        /// startToMap adds.
        /// </summary>
        private readonly List<string> _failed = new List<string>();

        public override void Dispose()
        {
            _host?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Boots with the default player changed by more (keys of the server's response), agrees and
        /// presses the start screen's play; the store's products are loaded.
        /// </summary>
        private void startToMap(string more)
        {
            JsonData player = JsonMapper.ToObject(Server.DefaultContants.DEFAULT_AI);
            foreach (KeyValuePair<string, JsonData> pair in JsonMapper.ToObject(more))
            {
                // Each given key replaces the matching key under "response", so one test changes
                // only the fields it needs.
                player["response"][pair.Key] = pair.Value;
            }
            PlayerPrefs.SetString(LocalDataManager.AI_KEY, player.ToJson());
            // Resets the tutorial status so every boot begins from the same stored state.
            PlayerPrefs.SetInt("tutorialStatus", 0);
            _host = new GameHost(_folder);
            _ui = _host.container.Resolve<IUIManager>();
            var purchases = _host.container.Resolve<IPurchasesManager>();
            // Also waits for the store's products, because a buy before they load could not
            // resolve the product id.
            Assert.True(_host.runUntil(() => _ui.findWindow(typeof(TStartScreenWindow)) != null && purchases.GetProduct("kitchen.offer1000") != null));
            purchases.onPurchaseFailed.AddListener((id, reason) => _failed.Add(id));
            ((AgreementPopupModel)_ui.findWindow(typeof(AgreementPopupWindow)).model).agree();
            ((IStartScreenModel)_ui.findWindow(typeof(TStartScreenWindow)).model).startGame();
            // One more frame so the windows that follow play can open.
            _host.frame();
        }

        private T view<T>(System.Type windowType) where T : class
        {
            Assert.True(_host.runUntil(() => _ui.findWindow(windowType) != null));
            // One extra frame after the window appears, so its view is set up before the test
            // presses anything on it.
            _host.frame();
            return (T)_ui.findWindow(windowType).view;
        }

        [Fact]
        public void TheServersFirstOfferOpensAfterPlayAndItsBuyEndsUnpaid()
        {
            // The server flag "fe" set to true is what makes the first offer open after play; the
            // next test sets it false.
            startToMap("{\"fe\":true}");
            int money = app.Game.instance.user.money;

            var firstOffer = view<FirstOfferView>(typeof(FirstOfferPopup));
            firstOffer.buyPressed(firstOffer.GetComponentsInChildren<FirstOfferItemView>()[0]);

            Assert.True(_host.runUntil(() => _failed.Count > 0));
            Assert.Equal(new[] { "kitchen.offer1000" }, _failed);
            Assert.Null(_ui.findWindow(typeof(FirstOfferPopup)));
            Assert.Equal(money, app.Game.instance.user.money);
        }

        [Fact]
        public void WithoutTheServersFlagNoFirstOfferOpens()
        {
            startToMap("{\"fe\":false}");
            // The condition is never true, so this just runs 30 frames, giving a popup the chance
            // to appear; the result is ignored.
            _host.runUntil(() => false, 30);

            Assert.Null(_ui.findWindow(typeof(FirstOfferPopup)));
        }

        [Fact]
        public void TheDynamicOfferOpensTheCurrentOfferOfTheChainAndItsBuyEndsUnpaid()
        {
            // The chain lists 1010 and 1000, and its current step "s" is 1010, so the bought
            // product is kitchen.offer1010.
            startToMap("{\"ofl\":{\"l\":[1010,1000],\"s\":1010}}");
            Assert.True(_host.runUntil(() => TUpPanel.instance != null));
            var button = TUpPanel.instance.GetComponentInChildren<TDynamicOffer>(true);
            Assert.True(button.gameObject.activeSelf);
            int money = app.Game.instance.user.money;

            button.offerPressed();
            view<TOfferAfterBankView>(typeof(TOfferAfterBank)).buyPressed();

            Assert.True(_host.runUntil(() => _failed.Count > 0));
            Assert.Equal(new[] { "kitchen.offer1010" }, _failed);
            Assert.Null(_ui.findWindow(typeof(TOfferAfterBank)));
            Assert.Equal(money, app.Game.instance.user.money);
        }

        [Fact]
        public void AnOfferChainStepWithoutItsOfferHidesTheDynamicOffer()
        {
            // The default player's chain stands at 1011, which offers.xml does not sell.
            startToMap("{}");
            Assert.True(_host.runUntil(() => TUpPanel.instance != null));

            Assert.False(TUpPanel.instance.GetComponentInChildren<TDynamicOffer>(true).gameObject.activeSelf);
        }

        [Fact]
        public void TheStartOfferOfTheStarterPackOpensTheBeginnersKitWhichCloses()
        {
            // The starter-pack entry is keyed 1008, which makes the start offer icon show.
            startToMap("{\"aa\":{\"1008\":{\"time\":1999999999}}}");
            Assert.True(_host.runUntil(() => TUpPanel.instance != null));
            Assert.True(TStartOffer.instance.gameObject.activeSelf);

            TStartOffer.instance.offerPressed();
            view<OfferBeginnersKitView>(typeof(TOfferBeginnersKit)).closePressed();

            Assert.Null(_ui.findWindow(typeof(TOfferBeginnersKit)));
        }

        [Fact]
        public void TheBuyAgainIconOpensTheMoneyBankWhoseBuyEndsUnpaid()
        {
            // spOffer.xml: the next payment's reward counts twice.
            startToMap("{}");
            Assert.True(_host.runUntil(() => TUpPanel.instance != null && TOfferBuyAgain.instance != null));
            // The icon child shows only while the buy-again offer is active.
            Assert.True(TOfferBuyAgain.instance.transform.Find("_icon").gameObject.activeSelf);
            int money = app.Game.instance.user.money;

            TOfferBuyAgain.instance.onClick();
            view<BankView>(typeof(TBank));
            var model = (BankModel)_ui.findWindow(typeof(TBank)).model;
            // The bank opens on the money page, not gold, and its first item is bought.
            Assert.False(model.gold);
            model.buy(model.items[0]);

            Assert.True(_host.runUntil(() => _failed.Count > 0));
            Assert.Equal(money, app.Game.instance.user.money);
        }
    }
}
