/*
 * Fills a special-offer card from a server JSON object and exposes the values a purchase needs.
 * "r" supplies the new amount and countBuy, "i" the offer id, "op" the old amount and "p" the
 * price. The offer id is used to look up the purchase id in the payments XML and, together with
 * the offers XML, the displayed price.
 */
using LitJson;


using Engine;

using Purchases;

using UnityEngine;
using UnityEngine.UI;
using Zenject;

using utils;

using System.Collections.Generic;

using Xmls;

namespace Kitchen
{
    public class FirstOfferItemView : MonoBehaviour
    {
        [Inject, UsedImplicitly]
        private readonly IPurchasesManager _purchasesManager;
        [Inject, UsedImplicitly]
        private readonly OffersXmlWrapper _offersXml;
        [Inject, UsedImplicitly]
        private readonly PaymentsXmlWrapper _paymentsXml;

        [SerializeField]
        private Text _newOfferAmount;
        [SerializeField]
        private Text _oldOfferAmount;
        [SerializeField]
        private Text _buyPrice;
        
        private string _idOffer;
        public string idOffer { get { return _idOffer; } }
        private string _purchaseId;
        public string purchaseId { get { return _purchaseId; } }
        private int _countBuy;
        public int countBuy { get { return _countBuy; } }
        private double _price;
        public double price { get { return _price; } }

        public void serverData(JsonData value)
        {
            // Without "r" the method returns at once and leaves the texts and properties
            // unchanged.
            if (!JsonDataAdapter.hasOwnProperty(value, "r")) return;

            JsonData items = value["r"];

            // Every inner value overwrites the text and _countBuy, so the last one wins. For
            // example, {"a":{"x":50}} gives 50.
            foreach (KeyValuePair<string, JsonData>  itemValue in items)
            {
                foreach (KeyValuePair<string, JsonData>  dataValue in itemValue.Value)
                {
                    _newOfferAmount.text = value["r"][itemValue.Key][dataValue.Key].ToString();
                    // The value must be a JSON integer for this LitJson cast.
                    _countBuy = (int)value["r"][itemValue.Key][dataValue.Key];
                }
            }

            _idOffer = value["i"].ToString();

            var offXml = _paymentsXml.getOfferById(_idOffer);
            
            _purchaseId = XmlDataAdapter.attrAsString(offXml, "purchase_id");
            
            _oldOfferAmount.text = value["op"].ToString();

            // The second argument is the price attribute of the offer's entry in the offers XML.
            _buyPrice.text = _purchasesManager.GetProductPrice(offXml, XmlDataAdapter.attrAsString(_offersXml.getOffer(_idOffer), "price"));

            // LitJson allows this cast only when "p" was read as a double, such as 4.99.
            _price = (double)value["p"];
        }
    }
}
