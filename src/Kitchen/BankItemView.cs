/*
 * Fills one bank purchase row from an XML product node and reports clicks. setData shows the
 * count, the localized store price, an optional sale percentage and the duration of an unlimited
 * bonus. A factor above 1 adds an extra-quantity label in place of the sale label. BuyItemPressed
 * passes the stored node to OnClick.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

using System;
using Engine;
using System.Xml;
using utils;
using Zenject;

namespace Kitchen
{
    public class BankItemView : MonoBehaviour
    {
        [Inject, UsedImplicitly]
        private readonly Purchases.IPurchasesManager _purchasesManager;

        public Transform unlimitedPanel;
        public Image itemImage;
        public Text quantity;
        public Text bonus;
        public Text sale;
        public Text unlimitedDescription;
        public Text time;
        public Text price;
        public Button buyItem;

        private XmlNode _model;

        private int _index = 0;

        public Action<XmlNode> OnClick;

        public void setData(XmlNode model, float factor)
        {
            _model = model;

            quantity.text = XmlDataAdapter.attrAsString(_model, "count");
            price.text = _purchasesManager.GetProductPrice(_model, string.Empty);

            // The sale attribute must be an integer string, or int.Parse throws. A value of zero
            // or less leaves the sale label empty.
            var saleVal = int.Parse(XmlDataAdapter.attrAsString(_model, "sale"));
            sale.text = saleVal <= 0 ? string.Empty : app.Game.instance.getText("BANK_SALE") + XmlDataAdapter.attrAsString(_model, "sale") + "%";

            // The value is read from the infinity attribute of the child of the first bonus
            // element whose infinity attribute is not empty. It must parse as an integer.
            string infItem = XmlDataAdapter.attrAsString(XmlDataAdapter.findChild(XmlDataAdapter.getChildrenOfType(_model, "bonus")[0],
                                                                                  x => XmlDataAdapter.attrAsString(x, "infinity") != string.Empty), "infinity");
            var infinity = int.Parse(infItem);
            unlimitedPanel.gameObject.SetActive(infinity > 0);
            // infinity / 3600 is integer division, so the value is cut down to whole hours before
            // Round, which then has nothing to round. For example, 5400 shows 1.
            time.text = app.Game.instance.getText("BANK_FOR") + Math.Round((decimal)(infinity / 3600)) + app.Game.instance.getText("BUY_INFINITY_TEXT_2");
            unlimitedDescription.text = app.Game.instance.getText("BANK_INFINITY");

            // Example: count 100 with factor 1.5 shows "+50". The sale text is cleared so that
            // only the bonus label shows.
            if (factor > 1)
            {
                bonus.text = "+" + XmlDataAdapter.attrAsInt(_model, "count") * (factor - 1);
                sale.text = string.Empty;
            }
            else {
                bonus.text = string.Empty;
            }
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
