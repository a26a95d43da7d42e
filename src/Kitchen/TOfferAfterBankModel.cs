/*
 * Model for the after-bank offer window. setData reads the offer JSON and collects into an
 * OfferAfterBankData the reward money amount and the prices and purchase id from the payments and
 * offers XML. It then raises OnChanged with field "offerData" so the presenter can pass the data
 * to the view. buy starts the purchase and closes the window at once; close passes a null result.
 */
using System;
using System.Collections.Generic;
using Engine;
using LitJson;
using System.Xml;
using Purchases;
using utils;
using Xmls;
using Zenject;

namespace Kitchen
{
    public class TOfferAfterBankModel : ITOfferAfterBankModel
    {
		[Inject]
		ILog _log;

		readonly Engine.IUIManager _uiManager;
        readonly IPurchasesManager _purchasesManager;
        readonly PaymentsXmlWrapper _paymentsXml;
        readonly OffersXmlWrapper _offersXml;


		JsonData _rewardSet;
        JsonData _offer;

        public TOfferAfterBankModel(Engine.IUIManager uiManager, IPurchasesManager purchasesManager, OffersXmlWrapper offersXml, PaymentsXmlWrapper paymentsXml)
		{
			_uiManager = uiManager;
            _purchasesManager = purchasesManager;
            _paymentsXml = paymentsXml;
			_offersXml = offersXml;
        }
        
        public Action<string, object, object> OnChanged { get; set; }

		public void init()
		{
		}

		public void destroy()
		{
			
		}

        public void buy(string purchseId)
		{
			_purchasesManager.Buy(purchseId);
			close();
        }

        public void close()
		{
			_uiManager.closeWindow(this, null);
        }

		public void setData(object offerInfo)
		{
			// offerInfo must be JsonData with an "r" reward object and an "i" offer id; any other
			// type leaves _offer null and the next line throws.
			_offer = offerInfo as JsonData;
			OfferAfterBankData offerAfterBank = new OfferAfterBankData();
			_rewardSet = _offer["r"];
			// Each reward group is a JSON object whose "money" entry becomes offerAmount; when
			// several groups hold money, the last one read is kept. For example, r =
			// {a:{money:500}} gives 500.
			foreach (KeyValuePair<string, JsonData> rewardToKey in _rewardSet)
			{
				foreach (KeyValuePair<string, JsonData> rewardInfo in _rewardSet[rewardToKey.Key])
				{
					if (rewardInfo.Key == "money")
					{
						offerAfterBank.offerAmount = (int)_rewardSet[rewardToKey.Key][rewardInfo.Key];
					}
				}
			}

			string offerId = _offer["i"].ToString();
			XmlNode offer = _paymentsXml.getOfferById(offerId);
			// The offers XML entry is found through the payment offer's own id attribute, not
			// directly from "i".
			XmlNode offerInfoById = _offersXml.getOffer(XmlDataAdapter.attrAsString(offer, "id"));

			offerAfterBank.discountPercent = XmlDataAdapter.attrAsString(offerInfoById, "discount");
            offerAfterBank.buyCost = _purchasesManager.GetProductPrice(offer, XmlDataAdapter.attrAsString(offerInfoById, "price"));
			// Unlike buyCost, the old price is the raw XML string; the view adds the currency
			// prefix to it.
			offerAfterBank.oldCost = XmlDataAdapter.attrAsString(offerInfoById, "old_price");
			offerAfterBank.offerId = (int)_offer["i"];
			offerAfterBank.purchaseId = XmlDataAdapter.attrAsString(offer, "purchase_id");

            WindowModelHelper.safeCall(OnChanged, "offerData", null, offerAfterBank);
		}
    }
}
