/*
 * Sets up one bonus item in a collection from its XmlNode. When the owner's library has a path
 * "anim" plus the item id, the image is hidden and a movie clip is added as its child; otherwise
 * the image shows an HD icon resolved from the "pic" attribute.
 */
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Engine.Bindings;
using app;
using utils;

namespace Kitchen {
    public class BonusElementView : MonoBehaviour, ICollectionItem {
        private BonusElementAnimationView _boosterAnimationView;
        /// <summary>
        /// data must be an XmlNode and owner a BonusElementAnimationView, or the casts throw.
        /// </summary>
        public void init(object data, MonoBehaviour owner) {
            var itemInfo = (XmlNode)data;
            var itemImage = GetComponent<Image>();
            _boosterAnimationView = (BonusElementAnimationView)owner;
            if (_boosterAnimationView.library.isPathAvailable("anim" + itemInfo.attrAsString("id"))) {
                itemImage.enabled = false;
                var clip = _boosterAnimationView.library.createMovieClip("anim" + itemInfo.attrAsString("id")).gameObject;
                itemImage.transform.addChild(clip.transform, true);
            } else {
                var correctHDImageId = kitchenLib.uiLib.ItemIcon.CorrectHDImageId(itemInfo.attrAsString("pic"));
                var sprite = kitchenLib.uiLib.ItemIcon.GetSpriteForHDSavely(_boosterAnimationView.library, correctHDImageId);
                itemImage.sprite = kitchenLib.uiLib.ItemIcon.getIcon(sprite);
            }
            // Looks up the user's item by the integer id attribute.
            var mItem = Game.instance.user.items.find(itemInfo.attrAsInt("id", false));
            // The item's stored count goes down on either path, only when the server check allows it.
            if (Server.SItem.canIchangeItemsCnt(mItem.code.ToString())) {
                mItem.count--;
            }
        }
    }
}
