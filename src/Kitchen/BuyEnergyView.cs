/*
 * Unity view of the energy purchase window. init stores the presenter, which Start needs. Start
 * then fills the labels from the model and the payments XML, builds the list of packs that the
 * purchase buttons index into, and sets up the tip bubble. updateButtonsStatus greys out and
 * disables the ask and buy buttons when no energy is needed, and runs again whenever the presenter
 * reports a purchase. The tip bubble loops through a coroutine and two tweens that hand off to
 * each other until OnDestroy stops them.
 */
using app;
using Engine;
using Purchases;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xmls;
using Zenject;
using Social;
using DigitalRuby.Tween;
using LitJson;
using utils;

namespace Kitchen {
    public class BuyEnergyView : MonoBehaviour, IWindowView {

        [Inject] private ILog _log;
        [Inject] ISocialManager _social;
        [Inject] PaymentsXmlWrapper _paymentsXml;
        [Inject] IPurchasesManager _purchasesManager;

        BuyEnergyPresenter _presenter;

        public GameObject bubbleContent;
        public Button connect;
        public Button askEnergy;
        public Button buyEnergy;
        public Button buyForReal;
        public Button buyUnlimited1;
        public Button buyUnlimited2;
        public Text askEnergyQuantity;
        public Text buyEnergyQuantity;
        public Text buyForRealQuantity;
        public Text descriptionTitle;
        public Text buyPrice;
        public Text buyForRealPrice;
        public Text unlimited1Price;
        public Text unlimited2Price;
        public Text askEnergyText;
        public Text askEnergyDescription;
        public Text unlimited1Description;
        public Text unlimited2Description;
        public Text bubbleTips;
        public Image buyEnergyMoneyImage;

        /// <summary>
        /// Normal and grey materials, swapped by updateButtonsStatus.
        /// </summary>
        [SerializeField]
        private Material _defaultImageColor;
        [SerializeField]
        private Material _grayImageColor;

        private JsonData energySets;
        /// <summary>
        /// Payment nodes in button order, filled by Start.
        /// </summary>
        private List<XmlNode> items = new List<XmlNode>();
        /// <summary>
        /// The running bubble scale tween, null between tweens.
        /// </summary>
        private FloatTween scaleTween;

        private Coroutine bubbleCoroutine;

        void Start() {
            _log.logFormat("метод СТАРТ окна BuyEnergyView");
            // Without login the ask button is hidden and the description asks the user to connect;
            // with login the connect button is hidden instead.
            if (!_social.isLoggedIn) {
                askEnergy.gameObject.SetActive(false);
                askEnergyDescription.text = app.Game.instance.getText("ENERGY_FB_CONNECT");
            } else {
                connect.gameObject.SetActive(false);
                askEnergyDescription.text = app.Game.instance.getText("FOODSTUFF_DESC_1");
            }
            
            energySets = Game.instance.user.energySets["hard"];

            // Payment node 13 feeds the real-money quantity and price.
            XmlNode itemXML = _paymentsXml.paymentsXml().findChild(x => x.attrAsString("id") == "13");

            buyEnergyQuantity.text = "+" + _presenter.model.needEnergy;
            buyForRealQuantity.text = "+" + itemXML.attrAsString("count");
            buyPrice.text = _presenter.model.priceEnergy;
            buyForRealPrice.text = _purchasesManager.GetProductPrice(itemXML);

            // Example: if nodes 14 and 16 have status "0", items becomes [15, 17, 13]. The two
            // unlimited buttons then use 15 and 17, and the real-money button uses 13.
            var available = new[] { "14", "15", "16", "17" };
            for (int i = 0; i < available.Length; i++) {
                XmlNode localItem13 = _paymentsXml.paymentsXml().findChild(x => x.attrAsString("id") == available[i]);
                var itemStatus = localItem13.attrAsString("status");

                if (itemStatus != "0")
                    items.Add(localItem13);
            }

            items.Add(itemXML);

            // Example: subtypes [setmax, infinity] in the first two items give title 2, [setmax,
            // setmax] give title 1, and anything else gives the default title.
            if ((items[0].attrAsString("subtype") == "setmax" || items[1].attrAsString("subtype") == "setmax")
                && (items[0].attrAsString("subtype") == "infinity" || items[1].attrAsString("subtype") == "infinity")) {
                descriptionTitle.text = app.Game.instance.getText("FOODSTUFF_DESC_TITLE_2");
            } else if (items[0].attrAsString("subtype") == "setmax" && items[1].attrAsString("subtype") == "setmax") {
                descriptionTitle.text = app.Game.instance.getText("FOODSTUFF_DESC_TITLE_1");
            } else {
                descriptionTitle.text = app.Game.instance.getText("FOODSTUFF_DESC_TITLE");
            }

            unlimited1Price.text = _purchasesManager.GetProductPrice(items[0]);
            unlimited2Price.text = _purchasesManager.GetProductPrice(items[1]);
            unlimited1Description.text = app.Game.instance.getText("FOODSTUFF_DESC_4");
            unlimited2Description.text = app.Game.instance.getText("FOODSTUFF_DESC_5");

            // The bubble animates only when the model's closeWin is set; otherwise it is hidden.
            if (_presenter.model.closeWin) {
                bubbleTips.text = app.Game.instance.getText("BUBBLE_PRODUCTS_FIRST_TEXT");
                bubbleCoroutine = StartCoroutine(bubbleWaitTween());
            } else {
                bubbleContent.gameObject.SetActive(false);
            }

            updateButtonsStatus();
        }

        /// <summary>
        /// needEnergy arrives as a string and is parsed each time. A value of 0, as after
        /// buyEnergySuccess refills energy, selects the grey material and disables both buttons.
        /// </summary>
        public void updateButtonsStatus() {
            buyEnergy.image.material = int.Parse(_presenter.model.needEnergy) > 0 ? _defaultImageColor : _grayImageColor;
            buyPrice.material = int.Parse(_presenter.model.needEnergy) > 0 ? _defaultImageColor : _grayImageColor;
            buyEnergyMoneyImage.material = int.Parse(_presenter.model.needEnergy) > 0 ? _defaultImageColor : _grayImageColor;
            askEnergy.image.material = int.Parse(_presenter.model.needEnergy) > 0 ? _defaultImageColor : _grayImageColor;
            askEnergyText.material = int.Parse(_presenter.model.needEnergy) > 0 ? _defaultImageColor : _grayImageColor;

            askEnergy.enabled = int.Parse(_presenter.model.needEnergy) > 0;
            buyEnergy.enabled = int.Parse(_presenter.model.needEnergy) > 0;
        }

        public GameObject getGameObject() {
            return gameObject;
        }

        /// <summary>
        /// Must run before Start, which reads _presenter.
        /// </summary>
        public void init(IWindowPresenter presenter) {
            _presenter = (BuyEnergyPresenter)presenter;
        }

        public void closePressed() {
            _presenter.closePressed();
        }

        public void askEnergyPressed() {
            _presenter.askEnergyPressed();
        }

        public void buyEnergyPressed() {
            _presenter.buyEnergyPressed();
        }

        public void buyForRealPressed() {
            _presenter.buyForRealPressed(items[2]);
        }

        public void buyUnlimited1Pressed() {
            _presenter.buyUnlimited1Pressed(items[0]);
        }

        public void buyUnlimited2Pressed() {
            _presenter.buyUnlimited2Pressed(items[1]);
        }

        public void connectPressed() {
            _presenter.connectPressed();
        }

        /// <summary>
        /// Waits 2 seconds, shrinks the bubble from scale 1 to 0 in 0.5 seconds, then calls
        /// bubbleTween with the flag flipped.
        /// </summary>
        private IEnumerator bubbleWaitTween(bool scaleDown = false) {
            yield return new WaitForSeconds(2.0f);
            scaleTween = bubbleContent.gameObject.Tween("bubbleTips", 1f, 0f, 0.5f, TweenScaleFunctions.Linear, t => {
                bubbleContent.transform.localScale = new Vector3(t.CurrentValue, t.CurrentValue);
            }, t => {
                scaleTween = null;
                bubbleTween(!scaleDown);
            });
        }

        /// <summary>
        /// Sets the text by the flag, grows the bubble from 0 to 1 in 0.5 seconds, then restarts
        /// the wait with the same flag. Trace from false: the bubble shrinks, regrows with the
        /// second text, waits, shrinks, and regrows with the first text, so the two texts
        /// alternate.
        /// </summary>
        private void bubbleTween(bool scaleDown) {
            bubbleTips.text = app.Game.instance.getText(scaleDown ? "BUBBLE_PRODUCTS_SECOND_TEXT" : "BUBBLE_PRODUCTS_FIRST_TEXT");
            scaleTween = bubbleContent.gameObject.Tween("bubbleContent", 0f, 1f, 0.5f, TweenScaleFunctions.Linear, t => {
                bubbleContent.transform.localScale = new Vector3(t.CurrentValue, t.CurrentValue);
            }, t => {
                scaleTween = null;
                bubbleCoroutine = StartCoroutine(bubbleWaitTween(scaleDown));
            });
        }

        /// <summary>
        /// Stops the pending wait and the running tween so neither callback touches this object
        /// after it is destroyed. DoNotModify leaves the scale where it is.
        /// </summary>
        void OnDestroy() {
            if (bubbleCoroutine != null) {
                StopCoroutine(bubbleCoroutine);
            }
            if (scaleTween != null) {
                scaleTween.Stop(TweenStopBehavior.DoNotModify);
            }
            scaleTween = null;
        }
    }
}
