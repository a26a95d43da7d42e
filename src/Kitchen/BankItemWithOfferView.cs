/*
 * Bank row for the buy-again offer. It shows the node's count, a bonus scaled by the user's
 * offerBuyAgain "c" value and the raw price attribute prefixed with "USD ". Clicks pass the node
 * to OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using Engine;
using System.Xml;
using utils;

namespace Kitchen
{
    public class BankItemWithOfferView : MonoBehaviour
    {
        [SerializeField]
        private Image itemImage;
        [SerializeField]
        private Text quantity;
        [SerializeField]
        private Text bonus;
        [SerializeField]
        private Text price;
        [SerializeField]
        private Button buyItem;

        private XmlNode _model;

        public Action<XmlNode> OnClick;

        public void setData(XmlNode model)
        {
            _model = model;
            string roundedPrice = XmlDataAdapter.attrAsString(_model, "count");

            quantity.text = roundedPrice;
            // The bonus is count × (c − 1). For example, count 100 and c 3 show "+200". A
            // non-numeric count or c makes the conversions throw.
            bonus.text = "+" + Convert.ToDouble(roundedPrice) * (Convert.ToDouble((Convert.ToInt32(app.Game.instance.user.offerBuyAgain["c"].ToString()) - 1)));
            price.text = "USD " + XmlDataAdapter.attrAsString(_model, "price");;
        }

        public void BuyItemPressed()
        {
            if (OnClick != null)
            {
                OnClick(_model);
            }
        }
    }
}
