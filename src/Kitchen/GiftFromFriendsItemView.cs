/*
 * Shows one received gift as its icon and an "x"+count label, for example "x3" for a count of 3,
 * then calls SetDefaultScale on the icon's rect.
 */
using System.Xml;
using Engine.Localization;

using UnityEngine;
using UnityEngine.UI;

namespace Kitchen
{
    public class GiftFromFriendsItemView : MonoBehaviour
    {
        [SerializeField]
        private Text _itemCountText;
        [SerializeField]
        private Image _itemImage;

        private string _itemImageKey;

        public XmlNode xmlData;

        public void setData(Sprite iconSprite, int count)
        {
            _itemImage.sprite = iconSprite;
            _itemCountText.text = "x" + count;

            _itemImage.rectTransform.SetDefaultScale();
        }
    }
}
