/*
 * Renders one shop entry from an XML item node and reports the buy press. setData compares the
 * node's level with the user's level to lock or unlock the entry. It shows the properties text and
 * arrow only when that attribute is non-empty, and picks gold or money as the price currency.
 */
using System;
using System.Xml;
using app;
using kitchenLib.uiLib;
using UnityEngine;
using UnityEngine.UI;
using utils;
using Zenject;

namespace Kitchen
{
    internal class ShopItemView : MonoBehaviour
    {
        [Inject] private readonly ILibrary _library;

        public Image _grayBackImage;
        public Image _itemImage;
        public Image _goldButtonImage;
        public Image _moneyButtonImage;
        public Image _lockImage;
        public Image _arrowImage;

        public Text _itemName;
        public Text _speed;
        public Text _level;
        public Text _itemPrice;

        public Button _buyItem;

        private XmlNode _model;

        public Action<XmlNode> OnClick;

        public void setData(XmlNode model)
        {
            _model = model;

            // l is true when the item is unlocked at the user's current level, d when the node has
            // properties text, and o when it has a positive gold price.
            var l = XmlDataAdapter.attrAsInt(model, "level") <= Game.instance.user.level;
            var d = XmlDataAdapter.attrAsString(model, "properties") != String.Empty;
            var o = XmlDataAdapter.attrAsInt(model, "gold") > 0;

            _grayBackImage.gameObject.SetActive(!l);
            _lockImage.gameObject.SetActive(!l);
            _arrowImage.gameObject.SetActive(d);
            _buyItem.gameObject.SetActive(l);

            _itemName.text = Game.instance.getText(XmlDataAdapter.attrAsString(model, "progress"));

            _speed.text = d ? Game.instance.getText(XmlDataAdapter.attrAsString(model, "properties")) : string.Empty;
            _level.text = Game.instance.getText("LEVEL_N") + " " + XmlDataAdapter.attrAsString(model, "level");

            // A gold price above 0 wins; otherwise the money attribute is shown, so gold 0 and
            // money 150 shows 150 with the money icon.
            _itemPrice.text = o ? XmlDataAdapter.attrAsString(model, "gold") : XmlDataAdapter.attrAsString(model, "money");

            _goldButtonImage.gameObject.SetActive(o);
            _moneyButtonImage.gameObject.SetActive(!o);

            _itemImage.sprite = ItemIcon.getIcon(_library.createObject<Sprite>(XmlDataAdapter.attrAsString(model, "pic")));
        }

        /// <summary>
        /// Hands the stored node to OnClick; with no subscriber the press is ignored.
        /// </summary>
        public void BuyItemPressed()
        {
            if (OnClick != null)
            {
                OnClick(_model);
            }
        }
    }
}
