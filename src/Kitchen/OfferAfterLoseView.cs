/*
 * Shows the after-lose offer stored on the game's user. Start reads the offer id from that JSON,
 * looks up its timing and prices in the offers and payments XML, fills the price texts and reward
 * slots, and starts a countdown coroutine that ticks once a second. The bubble shows a tooltip
 * first and then the remaining seconds; when the count reaches zero the window closes as
 * cancelled. Buy and close presses go to the presenter set in init, which must run before Start.
 */
using Engine;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using utils;
using Zenject;

namespace Kitchen
{
    public class OfferAfterLoseView : MonoBehaviour, Engine.IWindowView
	{
        [Inject]
        ILog _log;

		[Inject]
		app.ILibrary _library;

        [Inject]
        readonly Purchases.IPurchasesManager _purchasesManager;

        [Inject]
        readonly Xmls.PaymentsXmlWrapper _paymentsXml;

        [Inject]
        readonly Xmls.OffersXmlWrapper _offersXml;

        [SerializeField]
		Text _bubleText;

        [SerializeField]
		Text _item1Description;

        [SerializeField]
        Text _item2Description;

		[SerializeField]
		Text _price;

		[SerializeField]
        Text _oldPrice;

		[SerializeField]
		Image _item1Image;

		[SerializeField]
		Image _item2Image;

		IOfferAfterLosePresenter _presenter;

        JsonData _itemObj = new JsonData();
        string _offerId;
        string _offerPrice;
		string _offerOldPrice;
        /// <summary>
        /// Seconds left in the countdown; it starts at window_time_active plus 4 and drops by one
        /// each tick.
        /// </summary>
        float _second;
        Coroutine _timerCoroutine;
        int _windowTimeActive;
        string _purchaseId;

        void Start()
        {
            _itemObj = app.Game.instance.user.offerAfterLose;

            _offerId = _itemObj["i"].ToString();
            XmlNode offerInfoById = _offersXml.getOffer(_offerId);
            // window_time_active must parse as an integer, or int.Parse throws and Start stops
            // before any text is filled.
            _windowTimeActive = int.Parse(XmlDataAdapter.attrAsString(offerInfoById, "window_time_active"));

            XmlNode offer = _paymentsXml.getOfferById(_offerId);
            _purchaseId = XmlDataAdapter.attrAsString(offer, "purchase_id");
            // Both prices pass the payment offer node and the XML price string to the purchases
            // manager, and whatever it returns is shown as is.
            _offerPrice = _purchasesManager.GetProductPrice(offer, XmlDataAdapter.attrAsString(offerInfoById, "price"));
            _offerOldPrice = _purchasesManager.GetOldProductPrice(offer, XmlDataAdapter.attrAsString(offerInfoById, "old_price"));

            // The extra 4 seconds show the tooltip before the numbers start. For example,
            // window_time_active 10 gives 14: ticks 14 to 11 keep the tooltip and 10 to 0 show the
            // count.
            _second = _windowTimeActive + 4;

			_bubleText.text = app.Game.instance.getText("OFFER_AFTER_LOSE_TOOLTIP");
			_price.text = _offerPrice;
			_oldPrice.text = _offerOldPrice;

            loadItem();
            _timerCoroutine = StartCoroutine(startCountdown(_second));
        }

        void loadItem()
		{
            // Reads the reward items of the same offer. Id 999 fills the first slot with energy
            // and any other id fills the second, so with several non-999 items the last one wins.
            List<XmlNode> items = XmlDataAdapter.getChildrenOfType(_offersXml.getOffer(_offerId)["reward"]["items"], "item");

            foreach (XmlNode item in items)
            {
                if (XmlDataAdapter.attrAsString(item, "id") == "999")
                {
                    _item1Description.text = app.Game.instance.getText("OFFER_AFTER_LOSE_ENERGY");
                    _item1Image.sprite = kitchenLib.uiLib.ItemIcon.getIcon(_library.createObject<Sprite>("picEnergy"));
                }
                else
                {
                    // Finds the user's item by the reward id, then the game XML item whose id
                    // equals that item's code, to get its picture name.
                    var itemData = app.Game.instance.user.items.find(Convert.ToInt32(XmlDataAdapter.attrAsString(item, "id")));
                    string iconName = XmlDataAdapter.attrAsString(XmlDataAdapter.findChild(app.Game.instance.gameXML["items"], 
                        x => XmlDataAdapter.attrAsInt(x, "id") == itemData.code), "pic");

                    _item2Description.text = app.Game.instance.getText("ITEMS_PROD_ID_" + itemData.code);
                    _item2Image.sprite = kitchenLib.uiLib.ItemIcon.getIcon(_library.createObject<Sprite>(iconName));
                }
            }
        }

        IEnumerator startCountdown(float countdownValue = 10)
        {
            _second = countdownValue;
            while (_second >= 0)
            {
                if (_second <= _windowTimeActive)
                {
                    _bubleText.text = _second.ToString();
                }
                
                // At zero the window closes as cancelled; the loop then waits one more second,
                // drops below zero and ends.
                if (_second <= 0)
                {
                    closePressed();
                }

                yield return new WaitForSeconds(1);
                _second--;
            }
        }

        #region IOfferAfterLoseView

        public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(Engine.IWindowPresenter presenter)
		{
			_presenter = (IOfferAfterLosePresenter)presenter;
		}

		public void closePressed()
		{
			_presenter.closePressed();
		}

		public void buyPressed()
		{
            _presenter.buyPressed(_purchaseId);
            // Buying uses up the user's active after-lose offer.
            if (app.Game.instance.user.offerAfterLoseActive != null)
            {
                app.Game.instance.user.offerAfterLoseActive = null;
            }

            // The timer is stopped here only while seconds remain; OnDestroy stops it again
            // whenever the window goes away.
            if (_second > 0)
            {
                StopCoroutine(_timerCoroutine);
            }
		}

		#endregion

        private void OnDestroy()
        {
            if (_timerCoroutine != null)
            {
                StopCoroutine(_timerCoroutine);
            }
        }
    }
}
