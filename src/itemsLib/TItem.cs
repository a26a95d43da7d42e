/*
 * Game items are built from their XML definitions, and each item is tied to a view. The view is
 * either a clip that already exists in the kitchen scene or a standalone picture loaded from the
 * "pic" attribute. The static fields hold the XML, library, sound, container and UI services that
 * every item uses, so they must be set before any item is initialised. init reads the item's data,
 * picks its view, adds a shadow, connects the view and sets the premium. clone and findDataItems
 * make copies through the same XML lookup, and free destroys whatever views the item holds.
 */
using Engine;
using Kitchen;
using kitchenLib;
using System;
using System.Collections.Generic;
using System.Xml;
using utils;
using Xmls;
using Zenject;
using UnityEngine;
using sound;

namespace itemsLib
{
    public class TItem : TInteractiveObject
	{
		/// <summary>
		/// Injected on each instance, while the static services below are shared by every item.
		/// </summary>
		[Inject]
		private mwUtils _mwutils;
        private ItemView _clip;
		public int itemId;
		public XmlNode itemXML;
		public float premium;
		public static GameXmlWrapper _gameXML;
		public static app.ILibrary _library;
		public static Engine.ILog _log;
		public static utils.TSounds tSounds;
		public static DiContainer _container;
		public static IUIManager _uiManager;

		public TItem()
		{
		}

		private Transform pic;

		/// <summary>
		/// Prefers the kitchen view's transform and falls back to the standalone picture, so the
		/// result is null only if neither was set up by init.
		/// </summary>
		public override Transform movieClip
		{
			get
			{
				return _clip != null ? _clip.transform : pic;
			}
		}

        public ItemView view
		{
			get
			{
				return _clip;
			}
		}

		public virtual List<TItem> subitems
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Doesn't make clone
		/// </summary>
		/// <param name="id"></param>
		/// <param name="clipKitchen"></param>
		/// <param name="_double"></param>
		/// <param name="onPress"></param>
		public virtual void init(int id, MainGameView clipKitchen = null, Action<object> onPress = null, int _double = 0)
		{
			// The node is cloned, so changes made to this item's XML do not touch the shared game
			// definition.
			itemId = id;
			itemXML = _gameXML.getItem(id).Clone();
			_onPress = onPress;

			// Without a kitchen view the item gets its own picture clip; clone and device-created
			// items always take this path.
			if (clipKitchen == null)
			{
				pic = _mwutils.findMovieClip(XmlDataAdapter.attrAsString(itemXML, "pic"));
			}

			// A zero or missing "type" makes the item its own type, so several ids can share one
			// kitchen clip through a common type.
			int typeId = XmlDataAdapter.attrAsInt(itemXML, "type");
			if (typeId == 0)
			{
				typeId = id;
			}

			// Example: id 205 with no type and _double 1 looks up "item205double1", while _double
			// 0 looks up "item205".
			if (clipKitchen != null && clipKitchen.items_getChild("item" + typeId) != null)
			{
				if (_double == 0)
				{
					Transform t = clipKitchen.findItem("item" + typeId);
					
					_clip = t.GetComponent<ItemView>();

					int shadowId = XmlDataAdapter.attrAsInt(itemXML, "shadow");
					// The shadow is named after the item id, so a second init of the same id finds
					// it in the shadow layer and does not add another.
					if (shadowId != 0 && clipKitchen.shadowLayer != null && clipKitchen.shadowLayer.Find(id.ToString()) == null)
					{
						Transform shd = _mwutils.findMovieClip("shadow" + shadowId);
						UnityAdapter.addChild(clipKitchen.shadowLayer, shd, false);
						shd.transform.position = t.position;
						shd.name = id.ToString();
					}
				}
				else
				{
					Transform t = clipKitchen.findItem("item" + typeId + "double" + _double);
					_clip = t.GetComponent<ItemView>();
				}
                _clip.mouseEnabled = true;
                _clip.gameObject.SetActive(true); // Чтоб до метода Reset отработать секунды обучалки по приготовлению продуктов
			}
		
			if (_clip != null)
			{
				_clip.connect(this);
			}

			// Проставляем обратный процент отбора
			if (TKitchen.instance != null &&
				TKitchen.instance.listPremium != null &&
				TKitchen.instance.listPremium.Length > 0)
			{
				// Premium is only taken when the item's id is in the kitchen's premium list, and
				// the value comes from this item's own "premium" attribute.
				foreach (XmlNode itPremium in TKitchen.instance.listPremium)
				{
					int id1 = XmlDataAdapter.attrAsInt(itPremium, "id");
					if (id1 == XmlDataAdapter.attrAsInt(itemXML, "id"))
					{
						premium = XmlDataAdapter.attrAsFloat(itemXML, "premium");
						break;
					}
				}
			}
		}

		public TItem clone()
		{
			// The copy is built from the item id alone and gets a standalone picture, not the
			// kitchen clip; only the premium is carried over.
			TItem item = _container.Resolve<TItem>();
			item.init(itemId, null, _onPress);
			item.premium = premium;
			return item;
		}

		public virtual void free()
		{
			// Both views are destroyed, since an item may hold a kitchen clip, a picture, or both.
			if (_clip != null)
			{
				UnityEngine.GameObject.Destroy(_clip.gameObject);
			}
			if (pic != null)
			{
                UnityEngine.GameObject.Destroy(pic.gameObject);
			}
		}

		protected override void OnSelect(bool selected)
		{
			// The checkmark is created once, on first selection, and is then only shown or hidden.
			if (_checkMark == null)
			{
				_checkMark = _library.createMovieClip("checkmark");
				UnityAdapter.addChild(movieClip, _checkMark);
			}
			_checkMark.gameObject.SetActive(selected);
		}

		public static List<XmlNode> findDataItems(XmlNodeList xmlItemsList)
		{
			List<XmlNode> res = new List<XmlNode>();
			for (int i = 0; i < xmlItemsList.Count; i++)
			{
				XmlNode item = xmlItemsList[i];
				// Ids with no game definition are skipped, so the result can be shorter than the
				// input list.
				int id = XmlDataAdapter.attrAsInt(item, "id");
				XmlNode xmlItem = _gameXML.getItem(id);
				if (xmlItem != null)
				{
					res.Add(xmlItem.Clone());
				}
			}
			return res;
		}

		public bool itsDish()
		{
			// An item counts as a dish when its definition has a "recipes" child.
			return itemXML["recipes"] != null;
		}
	}
}
