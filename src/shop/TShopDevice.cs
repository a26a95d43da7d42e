/*
 * Shows one shop item as a device clip on the kitchen view and, when a purchasable upgrade of the
 * same type exists, attaches an upgrade button to it. Items it flags as new are recorded in the
 * static saveShowedNewItem so the shop can reconcile them with NewTechnicsWindow.new_item when it
 * closes.
 */
using System.Xml;
using System.Collections.Generic;
using itemsLib;
using Kitchen;
using UnityEngine;
using System;
using utils;
using Object = UnityEngine.Object;

namespace shop {
	public class TShopDevice : TItem {
		private ItemDeviceView _clip;
		List<ShopItemInfo> _itemsForBuying;
		int _id;
		int _type;
		Transform _upgradeClip;

		public int type {
			get {
				return _type;
			}
		}

		/// <summary>
		/// Shared across all devices; TNewShop.checkDontShowedNewItem removes entries from it.
		/// </summary>
		public static List<XmlNode> saveShowedNewItem = new List<XmlNode>();

		public TShopDevice() {
		}

		public void init(int id, int type, List<ShopItemInfo> itemsForBuying, MainGameView clipKitchen = null, Action<object> onPress = null, int _double = 0) {
			
			base.init(id, clipKitchen, onPress, _double);
			_itemsForBuying = itemsForBuying;
			_id = id;
			_type = type;

			// Builds the name used to find the device clip. For example, item 205 as the second
			// half of a double gives "_205_2_", and a single item gives "_205_".
			string perfix = "_" + XmlDataAdapter.attrAsString(itemXML, "id") + "_";
			if (_double != 0) {
				perfix += _double + "_";
			}

			_clip = clipKitchen.findDevice(perfix).GetComponent<ItemDeviceView>();
			_clip.activate();
			_clip.stop ();
			_clip.gameObject.SetActive(true);
			_clip.mouseEnabled = true;
			if (_clip != null) {
				_clip.connect(this);
			}
			checkNewItem();
			_clip.gotoAndStop(0);
			_clip.showCups(0);
        }

		/// <summary>
		/// Hides the device clip but keeps it for reuse, and destroys only the upgrade button this
		/// device created.
		/// </summary>
		public override void free ()
		{
			_clip.gameObject.SetActive(false);
			if (_upgradeClip != null) {
				Object.Destroy(_upgradeClip.gameObject);
			}
		}

		override protected void OnSelect(bool selected) {
		}

		/// <summary>
		/// Considers purchasable entries of the same type whose id is at or above this device's.
		/// Only the first match creates the button and checks the new-item badge, because later
		/// matches find _upgradeClip already set.
		/// </summary>
		void checkNewItem() {
			for (int i = 0; i < _itemsForBuying.Count; i++) {
				if (_itemsForBuying[i].type == _type) {
					if(_itemsForBuying[i].id >= _id) {
						if (_upgradeClip == null) {
							ShopItemButton butt = _library.createMovieClip("upgradeItem").GetComponent<ShopItemButton>();
							Transform holder = _clip.instance.transform.FindChildRecursive("upgradeHolder");
							_upgradeClip = butt.transform;
							holder.addChild(_upgradeClip, true);
							butt.new_item.SetActive(false);
							if (NewTechnicsWindow.new_item != null) {
								for (int in_i = 0; in_i < NewTechnicsWindow.new_item.Count; in_i++) {
									if (_itemsForBuying[i].id == XmlDataAdapter.attrAsInt(NewTechnicsWindow.new_item[in_i], "id")) {
										saveShowedNewItem.Add(NewTechnicsWindow.new_item[in_i]);
										butt.new_item.SetActive(true);
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
