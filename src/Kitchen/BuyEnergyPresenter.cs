/*
 * Connects the energy window's view and model. Button presses are forwarded to model methods, and
 * init subscribes to the model's OnChanged so that an "onEnergyBuy" change refreshes the view's
 * buttons, until destroy unsubscribes.
 */
using app;
using Engine;
using LitJson;
using System.Xml;
using utils;

namespace Kitchen {
    public class BuyEnergyPresenter : IBuyEnergyPresenter {

        private IBuyEnergyModel _model;
        private BuyEnergyView _view;

        public BuyEnergyPresenter() {
        }

        /// <summary>
        /// The casts throw unless model implements IBuyEnergyModel and view is a BuyEnergyView.
        /// </summary>
        public void init(IWindowModel model, IWindowView view) {
            _model = (IBuyEnergyModel)model;
            _view = (BuyEnergyView)view;

            _model.OnChanged += OnModelDataChange;
        }

        void OnModelDataChange(string field, object o, object arg3) {
            // Other field names are ignored.
            switch (field) {
                case "onEnergyBuy":
                    _view.updateButtonsStatus();
                    break;
            }
        }

        public IBuyEnergyModel model {
            get { return _model; }
        }

        public void destroy() {
            _model.OnChanged -= OnModelDataChange;
        }

        public void closePressed() {
            _model.close(true);
        }

        public void askEnergyPressed() {
            _model.onAskFriends();
        }

        public void buyEnergyPressed() {
            _model.onBuyEnergy();
        }

        public void buyForRealPressed(XmlNode node) {
            _model.onBuyReal(node.attrAsString("purchase_id"));
        }

        /// <summary>
        /// Both unlimited buttons call the same model method; the product comes from the node's
        /// purchase_id.
        /// </summary>
        public void buyUnlimited1Pressed(XmlNode node) {
            _model.buyUnlimitedPack(node.attrAsString("purchase_id"));
        }

        public void buyUnlimited2Pressed(XmlNode node) {
            _model.buyUnlimitedPack(node.attrAsString("purchase_id"));
        }

        public void connectPressed() {
            _model.fbLogin();
        }
    }
}
