/*
 * Runs the purchase flow for an item as coroutines on the injected host. item starts processBuy,
 * which shows BuyItemWindow and branches on the answer type. Cancel calls canceled. BUY or
 * BUY_PREMIUM sends the purchase to the server and then applies it locally. ASK opens the friends
 * list to request the item. NOT_ENOUGH_MONEY opens the bank from inside the window callback.
 * itemBuyComplete adds the bought count, deducts money or gold, reports to analytics and plays the
 * buy sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using app;
using Engine;
using Kitchen;
using Models;
using Net;
using Purchases;
using UnityEngine;
using utils;

namespace buy
{
    public class Buy
    {
        private readonly ICoroutineHost _coroutineHost;
        private readonly IUIManager _uiManager;
        private readonly ILog _log;
        private readonly IMUser _user;
        private readonly IServerFacade _serverFacade;
        private readonly TSounds _tSounds;
        private readonly IPurchasesManager _aipManager;
        private readonly Payments.IPurchaseResponsesManager _aipResponse;

        public Buy(
            ICoroutineHost coroutineHost,
            IUIManager uiManager,
            ILog log,
            IMUser user,
            IServerFacade serverFacade,
            TSounds tSounds,
            IPurchasesManager aipManager,
            Payments.IPurchaseResponsesManager aipResponse
        )
        {
            _coroutineHost = coroutineHost;
            _uiManager = uiManager;
            _log = log;
            _user = user;
            _serverFacade = serverFacade;
            _tSounds = tSounds;
            _aipManager = aipManager;
            _aipResponse = aipResponse;
        }

        public void item(itemsLib.ItemData needItemData, Action success = null, Action canceled = null, bool buyInLevel = false, bool premium = false, bool buyKeys = false)
        {
            _coroutineHost.StartCoroutine(processBuy(needItemData, success, canceled, buyInLevel, premium, buyKeys));
        }

        private IEnumerator processBuy(itemsLib.ItemData needItemData, Action success, Action canceled, bool buyInLevel, bool premium, bool buyKeys)
        {
            // Set in the window's answer callback. It stays null if no answer arrives, and the
            // switch treats null as RESULT_CANCEL.
            BuyItemModel.Result popupResult = null;

            // popupResult is read only after this yield returns.
            yield return _uiManager.showWindow(typeof(BuyItemWindow), answer: (sender, result)
                =>
                {
                    popupResult = result as BuyItemModel.Result;

                    // The bank opens right here; NOT_ENOUGH_MONEY matches no case in the switch
                    // below, so processBuy does nothing more.
                    if (popupResult != null && popupResult.type == "NOT_ENOUGH_MONEY")
                    {
                        _coroutineHost.StartCoroutine(processBuyItem(needItemData, success, canceled, false, buyInLevel, premium, false));
                    }
                }).setData(needItemData, buyInLevel, premium, buyKeys);


            switch (popupResult != null ? popupResult.type : "RESULT_CANCEL")
            {
                case "RESULT_CANCEL":
                {
                    if (canceled != null) canceled();
                    break;
                }

                case "BUY":
                case "BUY_PREMIUM":
                {
                    // Waiting on the nested coroutine keeps processBuy running until the server
                    // call and the local update are both done.
                    yield return _coroutineHost.StartCoroutine(processSuccessBuyItem(needItemData, success, canceled, false, buyInLevel));
                    break;
                }

                case "ASK":
                    {
                        yield return _coroutineHost.StartCoroutine(processAskItem(needItemData, success, canceled));
                        break;
                    }
            }
        }

        private IEnumerator processBuyItem(itemsLib.ItemData needItemData, Action success, Action canceled, bool useItem = false, bool buyInLevel = false, bool premium = false, bool buyKeys = false)
        {
            // The bank opens only after OnlineChecker runs its callback; the first argument tells
            // the bank whether the item has a gold price.
            OnlineChecker.checkOnline(() =>
            {
                BankModel.show(needItemData.gold > 0, _uiManager, -1, _serverFacade);
            }, true);

            yield return null;
        }

        private IEnumerator processAskItem(itemsLib.ItemData needItemData, Action success, Action canceled)
        {
            _uiManager.showWindow(typeof(TAllFriendsListWindow), answer: (sender, result) =>
            {
                // The answer is cast directly, so the window must reply with a
                // TAllFriendsListModel.Result. Both cancel and a sent request call canceled,
                // because nothing is bought on this path.
                TAllFriendsListModel.Result theResult = (TAllFriendsListModel.Result)result;
                switch (theResult.type)
                {
                    case "RESULT_CANCEL":
                    case "RESULT_ASK":
                        {
                            if (canceled != null) canceled();
                            break;
                        }
                }
                
            }).setData(needItemData.friendsRequestType, needItemData.id.ToString());
            
            yield return null;
        }

        private IEnumerator processSuccessBuyItem(itemsLib.ItemData needItemData, Action success, Action canceled, bool useItem = false, bool buyInLevel = false)
        {
            bool completed = false;

            // The loop below yields one frame at a time until the itemsBuy callback sets
            // completed; the response passed to that callback is not used afterwards.
            _serverFacade.itemsBuy(res =>
            {
                completed = true;
            }, null, needItemData.id.ToString(), useItem);
            
            while (!completed) yield return null;

            // Local counts and currencies change only after the server call has completed.
            itemBuyComplete(needItemData, buyInLevel);

            if (success != null) success();
        }

        private void itemBuyComplete(itemsLib.ItemData needItemData, bool buyInLevel)
        {
            Game game = Game.instance;
            MItem itemM = game.user.items.find(needItemData.id);
            
            // With an item reference, its count is raised. Without one, only id 900 is handled, by
            // adding to the user's star keys; any other id is logged as unknown.
            if (needItemData.item != null)
            {
                needItemData.item.count += needItemData.count;
            }
            else
            {
                switch (needItemData.id.ToString())
                {
                    case "900":
                        _user.starKeys += needItemData.count;
                        analytics.DevToDevController.instance.inAppPurchase("keys", "keys", needItemData.count, new Dictionary<string, int> { { "money", needItemData.money } });

                        break;
                    default:
                        _log.logErrorFormat("unknown item bought: {0}", needItemData.id);
                        break;
                }
            }

            // Money comes first: a positive money price is charged and gold is ignored. Otherwise
            // gold is charged when it is 0 or more. Example: money 0 and gold 5 subtracts 5 gold;
            // money 50 and gold 5 subtracts only 50 money.
            if (needItemData.money > 0)
            {
                // Money spent during a level is also added to spentMoneyByLevel.
                if (buyInLevel)
                {
                    _user.spentMoneyByLevel += needItemData.money;
                }

                _user.money -= needItemData.money;
                // Analytics reads itemM.isTechnic, so the bought id must exist in the user's
                // items.
                analytics.DevToDevController.instance.inAppPurchase(game.getText("ITEMS_PROD_ID_" + needItemData.id), itemM.isTechnic ? "technic" : "booster", needItemData.count, new Dictionary<string, int> { { "money", needItemData.money } });
            }else if (needItemData.gold >= 0)
            {
                _user.gold -= needItemData.gold;
                analytics.DevToDevController.instance.inAppPurchase(game.getText("ITEMS_PROD_ID_" + needItemData.id), itemM.isTechnic ? "technic" : "booster", needItemData.count, new Dictionary<string, int> { { "gold", needItemData.gold } });
            } 

            // The buy sound plays after every purchase that reaches this method, whether or not a
            // currency was deducted.
            _tSounds.PlaySound(sound.SoundConstants.BUY);
        }
    }
}
