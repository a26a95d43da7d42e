/*
 * Displays one special offer item by copying description, count text and sprite from the given
 * data, and keeps that data readable through specialOfferItemData.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kitchen
{
    public class SpecialOfferItemView : MonoBehaviour
    {
        [SerializeField] private Text _itemDescription;

        [SerializeField] private Text _itemCountText;

        [SerializeField] private Image _itemImage;

        public SpecialOfferItemData specialOfferItemData { get; private set; }

        public void setData(SpecialOfferItemData data)
        {
            specialOfferItemData = data;
            _itemDescription.text = data.itemDescription;
            _itemCountText.text = data.itemCount;
            _itemImage.sprite = data.itemSprite;
        }
    }
}
