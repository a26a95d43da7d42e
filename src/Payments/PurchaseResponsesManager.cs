/*
 * Reacts to the purchases manager's success and failure events. A failure shows the result window
 * in its failed state. A success looks up the payment XML by product id, reports revenue, marks
 * one-time offers as used and flags the user as a payer. It then resolves a reward parser from the
 * container and applies the parsed rewards to the in-memory user and the local server. Money and
 * gold go through a coroutine that applies bonus multipliers before crediting. Subscriptions
 * become VIP status data and force a progress sync.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Zenject;
using System.Collections;
using System.Collections.Generic;
using Purchases;
using utils;
using System.Xml;
using app;
using LitJson;
using System;
using Net;
using Payments;
using Server;
using Kitchen;

namespace Payments
{
    public class PurchaseResponsesManager : IPurchaseResponsesManager
    {
        private readonly IPurchasesManager _purchaseManager;

        [Inject]
        private readonly Xmls.PaymentsXmlWrapper _paymentsXml;
        [Inject]
        private readonly Engine.IUIManager _uiManager;
        [Inject]
        private readonly DiContainer _container;
        [Inject]
        private readonly Engine.ILog _log;
        [Inject]
        private readonly IServerFacade _serverFacade;
        [Inject]
        private readonly Engine.ICoroutineHost _coroutineHost;
        [Inject]
        private readonly Engine.Time.ITime _time;
        [Inject]
        private readonly ISyncProgressManager _syncProgressManager;

        /// <summary>
        /// Created on the first subscription reward from the concrete PurchasesManager, then
        /// reused.
        /// </summary>
        private ISubscriptionChecker _subscriptionChecker;

        /// <summary>
        /// Resolved from the container on the first successful purchase instead of being injected,
        /// then cached.
        /// </summary>
        private Models.IMUser _user;


        public PurchaseResponsesManager(IPurchasesManager purchaseManager)
        {
            _purchaseManager = purchaseManager;

            _purchaseManager.onPurchaseSucceeded.AddListener(onPurchaseDoneHandler);
            _purchaseManager.onPurchaseFailed.AddListener(onPurchaseFailedHandler);
        }

        private void onPurchaseFailedHandler(string productId, string error)
        {
            Debug.Log("PAYMENT FAILED RESPONSE :: " + productId + " | " + error);
            // Every failure the purchases manager reports, such as a failed ping, an unknown
            // product or an uninitialized store, opens the result window with false.
            _uiManager.showWindow(typeof(PurchaseResultWindow), -1, null).setData(false);
        }

        private void onPurchaseDoneHandler(string productId, string transactionID, bool isSandbox)
        {
            var payment = _paymentsXml.getPaymentByPurchaseId(productId);
            // A missing payment is only logged. Statistics, offer status and the payer flag still
            // run, but getRewardParser then returns null, so no rewards are granted.
            if (payment == null)
            {
                _log.logErrorFormat("payment info not found for: productId={0}, transactionID={1}", productId, transactionID);
            }

            Debug.Log("PAYMENT SUCCESS RESPONSE :: " + productId);
            sendStatistics(productId, transactionID, isSandbox);

            setOffersStatus(productId);

            if (_user == null)
            {
                _user = _container.Resolve<Models.IMUser>();
            }
            // Any success marks the user as a payer, even when no parser or rewards are found.
            _user.isPayer = true;

            var parser = getRewardParser(payment);
            if (parser != null)
            {
                List<PaymentReward> rewards = parser.getRewards(payment);
                // The success window appears only when at least one reward was parsed; an empty
                // list is logged and no window is shown.
                if (rewards != null && rewards.Count > 0)
                {
                    addRewards(rewards);
                    _uiManager.showWindow(typeof(PurchaseResultWindow), -1, null).setData(true);
                }
                else
                {
                    _log.logErrorFormat("no rewards parsed: parserType={0}, purchase={1}", parser.GetType().Name, XmlDataAdapter.attrAsString(payment, "purchase_id"));
                }
            }
        }

        /// <summary>
        /// Chooses the parser's container id: the file attribute if present, otherwise "purchase".
        /// Either purchase_type "s" or type "subscription" overrides both with "subscribtion", even
        /// when file is set. TryResolveId gives null for an unbound id, which is logged and
        /// returned.
        /// </summary>
        private RewardParser getRewardParser(XmlNode payment)
        {
            if (payment != null)
            {
                var parserType = XmlDataAdapter.hasOwnProperty(payment, "file") ? XmlDataAdapter.attrAsString(payment, "file") : "purchase";
                if (XmlDataAdapter.hasOwnProperty(payment, "purchase_type") && XmlDataAdapter.attrAsString(payment, "purchase_type") == "s")
                {
                    parserType = "subscribtion";
                }
                if (XmlDataAdapter.hasOwnProperty(payment, "type") && XmlDataAdapter.attrAsString(payment, "type") == "subscription")
                {
                    parserType = "subscribtion";
                }
                var parser = _container.TryResolveId<RewardParser>(parserType);
                if (parser == null)
                {
                    _log.logErrorFormat("resource parser not found: parserId={0}, purchase={1}", parserType, XmlDataAdapter.attrAsString(payment, "purchase_id"));
                }
                return parser;
            }
            return null;
        }

        /// <summary>
        /// Coroutine that computes the final currency amount and passes it to callback. It applies
        /// the buy-again multiplier first, then the bank factor, then the server bonus. Example:
        /// 100 with buy-again c=2 and bankFactor 1.5 gives 200, then Math.Round(300.0) = 300.
        /// </summary>
        private IEnumerator checkOfferCoefficients(string type, int initialValue, Action<string, int> callback)
        {
            bool isRequestCompleted = true;
            int rewardAmount = initialValue;
            TOfferBuyAgain tOfferBuyAgain = TOfferBuyAgain.instance;
            if (tOfferBuyAgain != null && tOfferBuyAgain.active)
            {
                rewardAmount *= Convert.ToInt32(app.Game.instance.user.offerBuyAgain["c"].ToString());
            }

            if (app.Game.instance.user.bankFactor > 1 && app.Game.instance.user.bankFactorTime > 0)
            {
                rewardAmount = (int)Math.Round(rewardAmount * app.Game.instance.user.bankFactor);
                // Zeroing bankFactorTime makes the bank factor apply once: the first money or gold
                // coroutine of the purchase to reach this step takes it, and the later ones see
                // zero time.
                app.Game.instance.user.bankFactorTime = 0;
            }

            if (app.Game.instance.user.nPayOfferModel.active())
            {
                // While the nPay offer is active, the coroutine waits on the server. The bw.c
                // multiplier is applied only on success; an error just releases the wait and pays
                // the amount computed so far.
                isRequestCompleted = false;
                _serverFacade.getNPayBonusState((response) =>
                {
                    LitJson.JsonData jsonData = response as LitJson.JsonData;
                    if (JsonDataAdapter.hasOwnProperty(jsonData, "bw"))
                    {
                        rewardAmount *= int.Parse(jsonData["bw"]["c"].ToString());
                    }

                    app.Game.instance.user.nPayOfferModel.PaymentResultAction.Invoke(jsonData);
                    isRequestCompleted = true;

                }, (error) =>
                {
                    isRequestCompleted = true;
                });
            }

            // Polls once per frame until either server callback sets the flag; with no request it
            // passes straight through.
            while (!isRequestCompleted)
            {
                yield return null;
            }

            callback.Invoke(type, rewardAmount);
        }

        /// <summary>
        /// Only money and gold are handled, each credited to both the in-memory user and the local
        /// server; other types are ignored.
        /// </summary>
        private void rewardResult(string type, int reward)
        {
            switch (type)
            {
                case "money":
                    app.Game.instance.user.money += reward;
                    LocalServer.instance.user.addMoney(reward);
                    break;

                case "gold":
                    app.Game.instance.user.gold += reward;
                    LocalServer.instance.user.addGold(reward);
                    break;

            }
        }

        /// <summary>
        /// Applies each reward by its type string. Money and gold are deferred through the
        /// coroutine, and the rest apply at once. "900" and "999" are handled like keys and energy.
        /// Most types use int.Parse on count; skins, boost_discount and subscribtion check their
        /// input first.
        /// </summary>
        private void addRewards(List<PaymentReward> rewards)
        {
            SItem rewardItem = new SItem();
            for (int i = 0; i < rewards.Count; ++i)
            {
                PaymentReward pr = rewards[i];
                switch (pr.type)
                {
                    case "money":
                        int money = int.Parse(pr.count);
                        _coroutineHost.StartCoroutine(checkOfferCoefficients("money", money, rewardResult));
                        break;

                    case "gold":

                        int gold = int.Parse(pr.count);
                        _coroutineHost.StartCoroutine(checkOfferCoefficients("gold", gold, rewardResult));
                        break;
                    case "keys":
                    case "900":
                        int keys = int.Parse(pr.count);
                        app.Game.instance.user.starKeys += keys;
                        LocalServer.instance.user.addKeys(keys);
                        break;

                    case "energy":
                    case "999":
                        int energy = int.Parse(pr.count);
                        app.Game.instance.user.energy += energy;
                        LocalServer.instance.user.addEnergy(energy);
                        break;

                    // Refills energy to the cap only when it is below it. The count is not read,
                    // so "max" works here.
                    case "energy_max":
                        if (app.Game.instance.user.energy < app.Game.instance.user.maxEnergy)
                        {
                            app.Game.instance.user.energy = app.Game.instance.user.maxEnergy;
                            LocalServer.instance.user.setEnergy(app.Game.instance.user.energy);
                        }
                        break;

                    // Raises the cap, then refills to the new cap. Example: energy 5, maxEnergy 10
                    // and count 2 give maxEnergy 12 and energy 12.
                    case "energy_add_max":
                        int addMaxEnergy = int.Parse(pr.count);
                        app.Game.instance.user.maxEnergy += addMaxEnergy;
                        LocalServer.instance.user.setMaxEnergy(app.Game.instance.user.maxEnergy);
                        if (app.Game.instance.user.energy < app.Game.instance.user.maxEnergy)
                        {
                            app.Game.instance.user.energy = app.Game.instance.user.maxEnergy;
                            LocalServer.instance.user.setEnergy(app.Game.instance.user.energy);
                        }
                        break;

                    case "energy_no_limit":
                        int energyNoLimit = int.Parse(pr.count);
                        app.Game.instance.user.unlimitedEnergyTime += energyNoLimit;
                        LocalServer.instance.user.addInfinityEnegryTime(energyNoLimit);

                        break;
                    case "skins":
                        if (!string.IsNullOrEmpty(pr.count))
                        {
                            app.Game.instance.user.vipStatusInfo["f"] = pr.count;
                            LocalServer.instance.user.setVip(app.Game.instance.user.vipStatusInfo);
                        }
                        break;
                    case "boost_discount":
                        int discountCount;
                        if (int.TryParse(pr.count, out discountCount))
                        {
                            app.Game.instance.user.vipStatusInfo["e"] = discountCount;
                            LocalServer.instance.user.setVip(app.Game.instance.user.vipStatusInfo);
                        }
                        break;
                    // Here count is used as a purchase id, both for the checker and for the
                    // payment lookup in modifySubscribtionData.
                    case "subscribtion":
                        if (!string.IsNullOrEmpty(pr.count))
                        {
                            if (_subscriptionChecker == null)
                            {
                                _subscriptionChecker = (_purchaseManager as PurchasesManager).createChecker();
                            }
                            JsonData resultData = _subscriptionChecker.getSubscribtionData(pr.count);
                            modifySubscribtionData(resultData, pr.count);
                        }
                        break;

                    // Any other type is treated as an item id; a numeric id adds the value to the
                    // matching user item.
                    default:

                        string itemID = pr.type;
                        int value = int.Parse(pr.count);
                        int id;
                        if (int.TryParse(itemID, out id))
                        {
                            Models.MItem item = app.Game.instance.user.items.find(int.Parse(itemID));
                            item.count += value;
                        }

                        if (rewardItem != null)
                        {
                            rewardItem.addItem(itemID, value);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Runs only when the checker data has a c field, which is read as DateTime ticks. It
        /// stores the payment's price (0 if it does not parse), the product id, j, the expiry as a
        /// unix timestamp and the seconds left. It then saves, restarts the VIP timer and forces a
        /// sync.
        /// </summary>
        private void modifySubscribtionData(JsonData data, string productId)
        {
            if (JsonDataAdapter.hasOwnProperty(data, "c"))
            {
                XmlNode payment = _paymentsXml.getPaymentByPurchaseId(productId);
                float price;
                float.TryParse(XmlDataAdapter.attrAsString(payment, "price"), out price);

                app.Game.instance.user.vipStatusInfo["b"] = price;
                app.Game.instance.user.vipStatusInfo["a"] = string.Empty;
                app.Game.instance.user.vipStatusInfo["g"] = productId;
                app.Game.instance.user.vipStatusInfo["j"] = data["j"];
                DateTime expireTime = new System.DateTime(JsonDataAdapter.toLong(data["c"]));
                app.Game.instance.user.vipStatusInfo["c"] = _time.unixTimeStamp(expireTime);
                // Example: an expiry at unix 1000 with now at 400 stores 600; a past expiry gives
                // a negative value.
                int leftSeconds = _time.unixTimeStamp(expireTime) - _time.unixTimeStamp();
                app.Game.instance.user.vipStatusInfo["h"] = leftSeconds;

                LocalServer.instance.user.setVip(app.Game.instance.user.vipStatusInfo);
                TVipStatus.instance.setNewTime(leftSeconds);
                _syncProgressManager.forceSync();
            }
        }

        /// <summary>
        /// Matches productId against each ONETIME_OFFERS_LIST entry as a substring. The first match
        /// that has a store product is appended to the stored bo array, or to a new array when none
        /// is stored. That array is saved asynchronously, copied to the user and used to refresh
        /// offer visibility.
        /// </summary>
        private void setOffersStatus(string productId)
        {
            for (int i = 0; i < DefaultContants.ONETIME_OFFERS_LIST.Length; i++)
            {
                if (productId.IndexOf(DefaultContants.ONETIME_OFFERS_LIST[i]) != -1)
                {
                    Product product = _purchaseManager.GetProduct(productId);
                    if (product != null)
                    {
                        JsonData inActiveOffers = (JsonData)LocalDataManager.getDataByKey("u", "bo");
                        if (inActiveOffers != null)
                        {
                            inActiveOffers.Add(DefaultContants.ONETIME_OFFERS_LIST[i]);
                        }
                        else
                        {
                            inActiveOffers = new JsonData();
                            inActiveOffers.SetJsonType(JsonType.Array);
                            inActiveOffers.Add(DefaultContants.ONETIME_OFFERS_LIST[i]);
                        }
                        Dictionary<string, object> dictionary = new Dictionary<string, object>();
                        dictionary.Add("bo", inActiveOffers);
                        LocalDataManager.asyncDataUpdate("u", "bo", dictionary);

                        app.Game.instance.user.inActiveOffers = inActiveOffers;
                        app.Game.instance.updateOffersVisability(DefaultContants.ONETIME_OFFERS_LIST[i]);
                        break;
                    }

                }
            }
        }


        /// <summary>
        /// Sandbox purchases are not reported. Otherwise the store's localized price and currency
        /// code are sent with the transaction id, and nothing is sent when GetProduct returns null,
        /// as it does before the store is initialized.
        /// </summary>
        private void sendStatistics(string productId, string transactionID, bool isSandbox)
        {
            if (isSandbox)
            {
                return;
            }
            Product product = _purchaseManager.GetProduct(productId);

            if (product != null)
            {
                decimal spentAmount = product.metadata.localizedPrice;
                string currencyCode = product.metadata.isoCurrencyCode;

                DevToDev.Analytics.RealPayment(transactionID, (float)spentAmount, productId, currencyCode);
            }
        }
    }
}
