/*
 * Holds the state and actions of the energy purchase window, and init must run first. It sets the
 * energy needed as maxEnergy minus energy, a price in user money from game item 999, and the ids
 * of hard energy sets of type setmax or infinity. Buying with money goes through the server; the
 * success handler refills energy, recomputes the need and raises OnChanged with "onEnergyBuy" so
 * the presenter refreshes the view. Every purchase path sets closeWithoutOffers, which stops close
 * from opening the follow-up offer windows.
 */
using app;
using analytics;
using LitJson;
using System;
using System.Xml;
using Zenject;
using Engine;
using Purchases;
using Social;
using Net;
using Server;
using Models;
using utils;
using System.Collections.Generic;

namespace Kitchen {
    public class BuyEnergyModel : IBuyEnergyModel {

        private readonly IUIManager _uiManager;
        [Inject] private readonly IPurchasesManager _purchaseManager;
        [Inject] private readonly Xmls.PaymentsXmlWrapper _paymentsXml;
        [Inject] private readonly IServerFacade _serverFacade;
        [Inject] ILog _log;
        [Inject] ISocialManager _social;

        private int _needEnergy;
        private double _priceEnergy;
        private XmlNode energyXML;
        private string _offerId;
        private string _offerPrice;
        private string _offerPriceText;

        private JsonData _energySetAll;
        private string _energySetId;

        private bool _closeWin;
        private List<string> _idSet = new List<string>();

        /// <summary>
        /// Once a purchase sets this it is never cleared, so every later close on this model skips
        /// the offers.
        /// </summary>
        private bool closeWithoutOffers;

        public string error { get; private set; }

        /// <summary>
        /// Only the UI manager comes through the constructor; the other services are
        /// field-injected.
        /// </summary>
        public BuyEnergyModel(IUIManager uiManager, Engine.Localization.ILocalization localization) {
            _uiManager = uiManager;
        }

        public Action<string, object, object> OnChanged { get; set; }

        public void init() {
            _energySetAll = app.Game.instance.user.energySets["hard"];
            _needEnergy = app.Game.instance.user.maxEnergy - app.Game.instance.user.energy;

            energyXML = app.Game.instance.gameXML.getItem(int.Parse("999"));
            int need_count = energyXML.attrAsInt("count", false);
            // The price is set only when the need exceeds the item's count attribute and no
            // unlimited energy time remains; otherwise it stays 0. Example: a need of 40 at money
            // 2 per unit gives a price of 80.
            if (_needEnergy > need_count && app.Game.instance.user.unlimitedEnergyTime <= 0) {
                _priceEnergy = Math.Round(_needEnergy * energyXML.attrAsFloat("money"));
            }

            // The JsonData is walked as a dictionary to read the set ids.
            System.Collections.IDictionary result = _energySetAll as System.Collections.IDictionary;
            foreach (string item in result.Keys) {
                if (_energySetAll[item]["type"].ToString() == "setmax" || _energySetAll[item]["type"].ToString() == "infinity") {
                    _idSet.Add(item);
                }
            }
        }

        /// <summary>
        /// These are exposed as strings; the view parses needEnergy back with int.Parse.
        /// </summary>
        public string needEnergy {
            get { return _needEnergy.ToString(); }
        }

        public string priceEnergy {
            get { return _priceEnergy.ToString(); }
        }

        public List<string> idSet {
            get { return _idSet; }
        }

        public bool closeWin {
            get { return _closeWin; }
            set { _closeWin = value; }
        }

        public void destroy() {
        }

        public void close(bool isCanceled) {
            _uiManager.closeWindow(this, isCanceled ? "cancel" : "ok");

            if (!closeWithoutOffers) {
                // The level checks (above 16, at most 13) cannot both pass, so at most one offer
                // window opens per close.
                if (JsonDataAdapter.hasOwnProperty(app.Game.instance.user.secondOffer, "i") && app.Game.instance.user.level > 16) {
                    _uiManager.showWindow(typeof(TSecondOffer));
                }

                if (app.Game.instance.user.startLvlOffer != null && JsonDataAdapter.hasOwnProperty(app.Game.instance.user.startLvlOffer, "i") && app.Game.instance.user.level <= 13 && !StartLevelsOfferModel.unavailableAfterBuying) {
                    var window1 = _uiManager.showWindow(typeof(TOfferForStartLvl));
                    window1.setData(new object[] { _paymentsXml.getOfferById("1004") });
                }
            }
        }

        public void onBuyEnergy() {
            // Without enough money the currency alert shows and nothing is sent. The server call
            // passes no fault handler.
            if (_priceEnergy > app.Game.instance.user.money) {
                Game.instance.showNoValuteAlert(false);
            } else {
                _serverFacade.itemsBuy(buyEnergySuccess, null, "999");

            }
        }

        public void buyEnergySuccess(object o) {
            app.Game.instance.user.money -= (int)_priceEnergy;

            app.Game.instance.user.energy = app.Game.instance.user.maxEnergy;

            DevToDevController.instance.inAppPurchase("energy", "energy", _needEnergy, new Dictionary<string, int> {
                {"energy",(int)_priceEnergy}
            });

            closeWithoutOffers = true;
            // Right after the refill this is 0, which makes the view grey out and disable the buy
            // and ask buttons.
            _needEnergy = app.Game.instance.user.maxEnergy - app.Game.instance.user.energy;
            WindowModelHelper.safeCall(OnChanged, "onEnergyBuy", null, null);

            if (_closeWin) {
                close(false);
            }
        }

        public void onAskFriends() {
            close(false);
            var wind = _uiManager.showWindow(typeof(TAllFriendsListWindow));
            wind.setData(new object[] { "energy", string.Empty });
        }

        public void fbLogin() {
            _social.login(isLoggedIn);
        }

        void isLoggedIn(bool success) {
            if (success) {
                close(false);
            }
        }

        /// <summary>
        /// The store purchase is only started here; the window closes at once without waiting for
        /// its result.
        /// </summary>
        public void buyUnlimitedPack(string purchseId) {
            _purchaseManager.Buy(purchseId);
            closeWithoutOffers = true;
            close(false);
        }

        public void onBuyReal(string purchseId) {
            _purchaseManager.Buy(purchseId);
            closeWithoutOffers = true;
            close(false);
        }

        public void buyRealSuccess(object o) {
            // Adds the count of the hard energy set with id 13.
            app.Game.instance.user.energy += int.Parse(_energySetAll["13"]["count"].ToString());
            closeWithoutOffers = true;
            close(false);
        }
    }
}
