/*
 * Forwards the shop window's button actions to its model, which init stores; init must run before
 * any other call, and the view it receives is not kept.
 */
using UnityEngine.Purchasing;
using Engine;

namespace Kitchen
{
    public class BuyInShopPresenter : IBuyInShopPresenter
    {
        private IBuyInShopModel _model;

        public void init(IWindowModel model, IWindowView view)
        {
            // The cast throws if the window was built with a model that isn't IBuyInShopModel.
            _model = (IBuyInShopModel)model;
        }

        public IBuyInShopModel model
        {
            get
            {
                return _model;
            }
        }

        public void destroy()
        { }

        public void closePressed()
        {
            _model.close();
        }

        public void bankGoldPressed()
        {
            _model.bankGold();
        }

        public void bankMoneyPressed()
        {
            _model.bankMoney();
        }

        public void buyItem(System.Xml.XmlNode itemModel)
        {
            _model.buyItem(itemModel);
        }
    }
}
