/*
 * Backs a shop window that offers the user further items of the same kind as one they hold.
 * setData looks the chosen item up in the user's items and rebuilds the offer list from the game
 * XML. buyItem checks the price against gold or money, keeps the XML node and asks the server to
 * buy it. The success callback then deducts the price, raises the item's count and closes the
 * window with a Result. setData must run before items is read, and buyItem before buySuccess,
 * which reads the node buyItem kept.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;

using Zenject;

using Facebook.Unity;

using Engine;
using Engine.Localization;

using Models;
using app;

namespace Kitchen
{
    public class BuyInShopModel : IBuyInShopModel
    {
        [Inject] private readonly Net.IServerFacade _serverFacade;

        private readonly IUIManager _uiManager;

        /// <summary>
        /// The user's item passed to setData; its type and code decide which items are offered.
        /// </summary>
        private MItem _shopItem;

        private List<System.Xml.XmlNode> _items;

        [Inject] private ILog _log;
        /// <summary>
        /// XML node of the purchase sent to the server; buySuccess reads it back, so it must still
        /// be the node of that request when the reply arrives.
        /// </summary>
        private System.Xml.XmlNode _newItem;

        public BuyInShopModel
        (
            IUIManager uiManager,
            ILocalization localization
        )
        {
            _uiManager = uiManager;
        }

        #region IWindowModel

        public string error
        {
            get;
            private set;
        }

        public Action<string, object, object> OnChanged { get; set; }

        public void init()
        { }

        public void setData(int itemId)
        {
            _shopItem = Game.instance.user.items.find(itemId);
            createItems();
        }

        private void createItems()
        {
            _items = new List<System.Xml.XmlNode>();
            // Example: for a shop item of code 3, items of the same type with codes 3, 4 and up
            // are considered and lower codes are skipped; each is then kept only if the next test
            // passes.
            foreach (System.Xml.XmlNode _itemModel in Game.instance.gameXML["items"])
            {
                MItem _itemData = Game.instance.user.items.find(utils.XmlDataAdapter.attrAsInt(_itemModel, "id"));
                if (_itemData.type != _shopItem.type || _itemData.code < _shopItem.code)
                {
                    continue;
                }

                // A count of zero or less means the user doesn't own the item; the default device
                // is never offered.
                if (_itemData.code != utils.ItemIds.DEFAULT_DEVICE && _itemData.count <= 0)
                {
                    _items.Add(_itemModel);
                }
            }
        }

        public List<System.Xml.XmlNode> items
        {
            get
            {
                return _items;
            }
        }

        public void destroy()
        { }

        #endregion IWindowModel

        public void close(MItem boughtItem = null)
        {
            // The presenter's close button passes no item, giving CANCEL; buySuccess passes the
            // bought item, giving BUY, or null when it couldn't find it.
            Result result = (boughtItem == null) ? new Result(Result.CANCEL) : new Result(Result.BUY, boughtItem);
            _uiManager.closeWindow(this, result);
        }

        public void bankMoney()
        {
            OnlineChecker.checkOnline(() =>
            {
                // The first argument selects the bank: false here for money, true in bankGold.
                BankModel.show(false, _uiManager, -1, _serverFacade);
            }, true);
        }

        public void bankGold()
        {
            OnlineChecker.checkOnline(() =>
            {
                BankModel.show(true, _uiManager, -1, _serverFacade);
            }, true);
        }

        public void buyItem(System.Xml.XmlNode itemModel)
        {
            // Any positive gold attribute makes it a gold price and the money attribute is then
            // ignored; e.g. gold 5 and money 100 checks and charges 5 gold.
            bool byGold = utils.XmlDataAdapter.attrAsInt(itemModel, "gold") > 0;
            if (byGold && Game.instance.user.gold < utils.XmlDataAdapter.attrAsInt(itemModel, "gold"))
            {
                Game.instance.showNoValuteAlert(true);
            }
            else if (!byGold && Game.instance.user.money < utils.XmlDataAdapter.attrAsInt(itemModel, "money"))
            {
                Game.instance.showNoValuteAlert(false);
            }
            else
            {
                _newItem = itemModel;
                // buySuccess is the success callback; nothing is deducted until it runs.
                _serverFacade.itemsBuy(buySuccess, null, utils.XmlDataAdapter.attrAsString(itemModel, "id"), false);
            }
        }

        private void buySuccess(object o)
        {
            MItem boughtItem;
            boughtItem = Game.instance.user.items.find(utils.XmlDataAdapter.attrAsInt(_newItem, "id"));

            if (utils.XmlDataAdapter.attrAsInt(_newItem, "gold") > 0)
            {
                Game.instance.user.gold -= utils.XmlDataAdapter.attrAsInt(_newItem, "gold");

                if (boughtItem != null && boughtItem.isTechnic)
                {
                    // Analytics are sent only for technic items, with the product id taken from
                    // the localized text ITEMS_PROD_ID_<id>.
                    analytics.DevToDevController.instance.inAppPurchase(Game.instance.getText("ITEMS_PROD_ID_" + utils.XmlDataAdapter.attrAsInt(_newItem, "id")), "technic", 1, new Dictionary<string, int>(){
                        {"gold", utils.XmlDataAdapter.attrAsInt(_newItem, "gold")}
                    });
                }
            }
            else
            {
                Game.instance.user.money -= utils.XmlDataAdapter.attrAsInt(_newItem, "money");

                if (boughtItem != null && boughtItem.isTechnic)
                {
                    analytics.DevToDevController.instance.inAppPurchase(Game.instance.getText("ITEMS_PROD_ID_" + utils.XmlDataAdapter.attrAsInt(_newItem, "id")), "technic", 1, new Dictionary<string, int>(){
                        {"money", utils.XmlDataAdapter.attrAsInt(_newItem, "money")}
                    });
                }
            }
            
            // If the item isn't in the user's list, the id is logged and close receives null, so
            // the window closes with CANCEL.
            if (boughtItem != null)
            {
                boughtItem.count = boughtItem.count + 1;
            }
            else
            {
                _log.logErrorFormat("BuyInShopModel :: buySuccess _newItemId = {0}", utils.XmlDataAdapter.attrAsInt(_newItem, "id"));
            }
            close(boughtItem);
        }

        /// <summary>
        /// Window result given to closeWindow: type is CANCEL or BUY, and item is set only with
        /// BUY.
        /// </summary>
        public class Result
        {
            public const string CANCEL = "RESULT_CANCEL";
            public const string BUY = "RESULT_BUY";

            public readonly string type;
            public readonly MItem item;

            public Result(string type, MItem item = null)
            {
                this.type = type;
                this.item = item;
            }
        }
    }
}
