/*
 * Builds the in-level shop from a cloned location XML, placing one TShopDevice per purchasable
 * item on the kitchen view and opening buy windows when a device is pressed. init must run after
 * setClips, because it hides panels on the view and then calls listForBuy before
 * createItemsInShop. createItemsInShop builds devices using the items list that listForBuy fills.
 * After a purchase, comleteBuiyng rebuilds that list, frees the pressed device and creates its
 * replacement through updateShop. free tears down the devices and panels, and checkUnlockWindow
 * clears the static instance.
 */
using app;
using Engine;
using itemsLib;
using Kitchen;
using mapLib;
using Models;
using Net;
using Server;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using utils;
using Xmls;
using Zenject;
using Object = UnityEngine.Object;



namespace shop {
	public class TNewShop {
		private readonly DiContainer _container;
		private readonly ILog _log;
		private readonly ILibrary _library;
		private readonly IMUser _user;
		private readonly GameXmlWrapper _gameXML;
		private readonly IUnlocksAll _unlocksAll;
		private readonly IPosts _posts;
		private readonly IUIManager _uiManager;
		[Inject]
		private IServerFacade _serverFacade;

		/// <summary>
		/// Static handle set in init and reset to null in checkUnlockWindow, not in free.
		/// </summary>
		public static TNewShop instance;
		public MainGameView clip;
		/// <summary>
		/// Devices currently shown; saveItem keeps it free of duplicate itemIds except for the
		/// second half of a double item.
		/// </summary>
		List<TItem> _itemsList;

		public XmlNode locXML;
		/// <summary>
		/// Level the shop follows, or -1 when none; only checkUnlockWindow reads it.
		/// </summary>
		int _afterLocID = -1;

		/// <summary>
		/// Purchasable items produced by listForBuy and shared by reference with every TShopDevice
		/// for its upgrade check.
		/// </summary>
		List<ShopItemInfo> items;

		/// <summary>
		/// Device a buy window was opened for; comleteBuiyng frees it, so it must be set before any
		/// purchase completes.
		/// </summary>
		TShopDevice _currentShopItem;
		GameObject _clipHero;

		ChoiceHeroPanel _heroPanel;

		GameObject _salePanel;

		public TNewShop(DiContainer container) {
			_container = container;
			_log = _container.Resolve<ILog>();
			_library = _container.Resolve<ILibrary>();
			_user = _container.Resolve<IMUser>();
			_gameXML = _container.Resolve<GameXmlWrapper>();
			_unlocksAll = _container.Resolve<IUnlocksAll>();
			_posts = _container.Resolve<IPosts>();
			_uiManager = _container.Resolve<IUIManager>();
		}

		public void setClips(MainGameView view) {
			clip = view;
		}

		/// <summary>
		/// Requires clip to be assigned. locXML is a clone, so appending nodes to it leaves the
		/// game's location data untouched.
		/// </summary>
		public void init(int afterLocID = -1) {
			_afterLocID = afterLocID;
			instance = this;
			int salelevel = ShopHelper.checkNeedKitchen(_gameXML, _user.currentLevelId);

			clip.trainingText.gameObject.SetActive(false);
			clip.trainingButton.gameObject.SetActive(false);

			clip.pauseButton.SetActive(false);
			clip.boostersPanel.SetActive(false);
			clip.gamePanels.gameObject.SetActive(false);
			
			locXML = app.Game.instance.getLocation(_user.currentLevelId.ToString(), false).Clone();

			_log.log("SHOP LEVEL: " + _user.currentLevelId);
			
			XmlDataAdapter.AppendExternalChild(locXML, XmlDataAdapter.nodeFromText("<items/>"));


			// Hides every child of the items holder except flower_mc; devices created later
			// reactivate their own clips.
			for (int i = 0; i < clip.itemsCount(); i++) {
				Transform item = clip.items_getChild(i);
				if (item.name != "flower_mc") {
					item.gameObject.SetActive(false);
				}
			}
			// append the technic at "special" to the available items at "items"
			if (locXML["special"] != null) {
				// Iterates a clone in reverse because AppendChild moves each node out of special,
				// which shrinks ChildNodes.
				XmlNode special = (XmlNode)locXML["special"].Clone();
				for (int i = special.ChildNodes.Count - 1; i >= 0; i--) {
					XmlNode node = special.ChildNodes[i];
					MItem it = _user.items.find(XmlDataAdapter.attrAsInt(node, "id"));
					if (it.isTechnic) {
						locXML["items"].AppendChild(node);
					}

				}

			}

			// Id 10080 is offered only when the user owns none and has reached its required level.
			MItem fm = _user.items.find(10080);
			if (fm.count <= 0 && XmlDataAdapter.attrAsInt(fm.xml, "level") <= _user.level) {
				locXML["items"].AppendChild(fm.xml.Clone());
			}

			// The hero selector appears only for an active VIP whose status has a non-empty f
			// property.
			if (app.Game.instance.user.isVipActiveNow && JsonDataAdapter.hasOwnProperty(app.Game.instance.user.vipStatusInfo, "f") && !string.IsNullOrEmpty(app.Game.instance.user.vipStatusInfo["f"].ToJson())) {
				addHero();
			}

			Transform tr = _library.createMovieClip("salePanel");
			_salePanel = tr.gameObject;
			_salePanel.transform.SetParent(clip.persLayer.transform);
			_salePanel.transform.localScale = Vector3.one * 0.7f;
			_salePanel.GetComponent<TSalePanel>().setData(salelevel.ToString());

			// The order matters: createItemsInShop passes the items list built here to each
			// device.
			listForBuy();
			createItemsInShop();
		}

		private void createItemsInShop() {
			// A recipe id below 50 adds the item itself, and addItems expands it if it is a
			// container. A higher id adds its inner recipes instead.
			List<XmlNode> ps = XmlDataAdapter.getChildrenOfType(locXML["recipes"], "prod");
			for (int i = 0; i < ps.Count; i++) {
				XmlNode recept = ps[i];
				int receptId = XmlDataAdapter.attrAsInt(recept, "id");
				XmlNode receptXML = _gameXML.getItem(receptId);
				if (receptId < 50) {
					addItems(locXML["items"], new List<XmlNode> { receptXML });
				} else {
					XmlElement inner = receptXML["recipes"];
					if (inner != null) {
						addItems(locXML["items"], XmlDataAdapter.getChildrenAsList(inner));
					}

				}
			}

			_itemsList = new List<TItem>();
			
			XmlElement itms = locXML["items"];
			// Deduplicates by the user item's code across all child nodes, so a code seen once is
			// skipped even if a later node differs.
			List<int> savedItemsForShow = new List<int>();
			for (int i = 0; i < itms.ChildNodes.Count; i++) {
				XmlNode item = itms.ChildNodes[i];
				int itemId = XmlDataAdapter.attrAsInt(item, "id");
				MItem mitem = _user.items.find(itemId);

				TItem itm = null;
				if (savedItemsForShow.Contains(mitem.code)) {
					continue;
				} else {
					savedItemsForShow.Add(mitem.code);
				}

				if (item.Name == "item") {

					if (mitem.code == 10080 && mitem.count > 0) {
						continue;
					}

					// A double item gets two devices, numbered 1 and 2. The second is force-added
					// because saveItem would otherwise reject it as a duplicate itemId.
					if (mitem.isDouble) {
						int cc = 0;
						itm = newTShopDevice(mitem.code, mitem.type, items, clip, pressItem, ++cc);
						saveItem(itm);
						itm = newTShopDevice(mitem.code, mitem.type, items, clip, pressItem, ++cc);
						saveItem(itm, true);
					} else
					{
						if(mitem.code == 100)
						{
							continue;
						}
						itm = newTShopDevice(mitem.code, mitem.type, items, clip, pressItem, 0);
						saveItem(itm);
					}
				}
			}
		}

		/// <summary>
		/// Ignores itemId 100 entirely. Without forceAdd, an itemId already in the list is dropped.
		/// </summary>
		private void saveItem(TItem item, bool forceAdd = false) {
			if(item.itemId == 100)
			{
				return;
			}
			if (!forceAdd) {
				for (int i = 0; i < _itemsList.Count; i++) {
					if (_itemsList[i].itemId == item.itemId) {
						return;
					}
				}
			}
			_itemsList.Add(item);
		}

		/// <summary>
		/// Rebuilds items from scratch each call. A catalog item qualifies when it costs money or
		/// gold and its level is at or below the user's. It is also dropped from the list unless
		/// the owned record blocks nothing. For example, if the record has count 0, or a code in
		/// 200–9999, the item is still listed.
		/// </summary>
		private void listForBuy() {
			items = new List<ShopItemInfo>();
			List<XmlNode> garbage = _gameXML.getItemsOfType("item");
			for (int i = 0; i < garbage.Count; i++) {
				XmlNode item = garbage[i];
				if (XmlDataAdapter.attrAsInt(item, "money") > 0 || XmlDataAdapter.attrAsInt(item, "gold") > 0) {
					if (XmlDataAdapter.attrAsInt(item, "level") <= _user.level) {
						int id = XmlDataAdapter.attrAsInt(item, "id");
						MItem mitem = _user.items.find(id);
						if(mitem != null) {
							if (mitem.code < id) {
								mitem = null;
							} else if (mitem.count < 1) {
								mitem = null;
							} else if (mitem.code > 199 && mitem.code < 10000) {
								mitem = null;
							}
						}
						if (mitem == null) {
							items.Add(new ShopItemInfo() { id = id, type = XmlDataAdapter.attrAsInt(item, "type") });
						}
					}
				}
			}
		}

		/// <summary>
		/// Press handler wired into every device. Type 10080 opens the three-item window. Other
		/// types open TBuyInShop only when checkMaxItem allows it; otherwise TMaxItemWindow is
		/// shown.
		/// </summary>
		private void pressItem(object e = null) {
			if (e == null) {
				return;
			}
			TShopDevice currentTarget = (TShopDevice)e;
			currentTarget.select = false;
			if (currentTarget.type == 10080) {
				// The callback completes the purchase with the device's own itemId, but only when
				// a non-null result comes back.
				_uiManager.showWindow<TBuyThreeItemCarry>(-1, delegate (Window sender, object result) {
					if (result != null) {
						comleteBuiyng(currentTarget.itemId);
					}
				}).setData (currentTarget);
				_currentShopItem = currentTarget;
			} else {
				if(checkMaxItem(currentTarget))
				{
					_uiManager.showWindow<TBuyInShop>(-1, delegate (Window sender, object result) {
						BuyInShopModel.Result res = (BuyInShopModel.Result)result;
						// For regular purchases, the id passed on comes from the result's item
						// code, not from the pressed device.
						if (res.type == "RESULT_BUY") {
							comleteBuiyng(res.item.code);
						}
					}).setData(currentTarget.itemId);
					_currentShopItem = currentTarget;
				}
				else
				{
					_uiManager.showWindow<TMaxItemWindow>().setData(currentTarget);
				}
			}
		}

		/// <summary>
		/// Refreshes the purchasable list first, so the replacement device built by updateShop sees
		/// current upgrade options.
		/// </summary>
		private void comleteBuiyng(int itemId) {
			listForBuy();
			_currentShopItem.free();
			updateShop(itemId);
		}

		/// <summary>
		/// A bought 10080 leaves no replacement device. Code 100 is skipped the same way
		/// createItemsInShop skips it.
		/// </summary>
		private void updateShop(int itemId) {
			MItem item = _user.items.find(itemId);
			if(item.code == 10080)
			{
				return;
			}
			if (item.isDouble) {
				int cc = 0;
				_currentShopItem = newTShopDevice(item.code, item.type, items, clip, pressItem, ++cc);
				saveItem(_currentShopItem);
				_currentShopItem = newTShopDevice(item.code, item.type, items, clip, pressItem, ++cc);
				saveItem(_currentShopItem, true);
			} else {
				if (item.code == 100) {
					return;
				}
				_currentShopItem = newTShopDevice(item.code, item.type, items, clip, pressItem, 0);
				saveItem(_currentShopItem);
			}
		}

		/// <summary>
		/// Devices are resolved from the container so their injected dependencies are filled before
		/// init configures them.
		/// </summary>
		TShopDevice newTShopDevice(int id, int type, List<ShopItemInfo> itemsForBuying, MainGameView clipKitchen = null, Action<object> onPress = null, int _double = 0) {
			TShopDevice t = _container.Resolve<TShopDevice>();
			t.init(id, type, itemsForBuying, clipKitchen, onPress, _double);
			return t;
		}

		/// <summary>
		/// Returns true if any catalog item of the same type has a user code above the device's id,
		/// or equal to it with nothing owned. For example, with device id 205 and an owned code of
		/// 206, the buy window opens.
		/// </summary>
		bool checkMaxItem(TShopDevice value) {
			List<XmlNode> garbage = _gameXML.getItemsOfType("item");
			for (int i = 0; i < garbage.Count; i++) {
				XmlNode item = garbage[i];
				MItem mitem = _user.items.find(XmlDataAdapter.attrAsInt(item, "id"));
				if(mitem.type == value.type) {
					if(mitem.code > value.itemId) {
						return true;
					} else if(mitem.code == value.itemId && mitem.count < 1) {
						return true;
					}
				}
			}
			return false;
		}
			
		/// <summary>
		/// Recursively flattens containers: a prod with its own recipes is replaced by those
		/// recipes, while leaf prods and non-prod nodes are cloned into parentXML.
		/// </summary>
		private void addItems(XmlNode parentXML, List<XmlNode> itemsXMLList) {
			for (int i = 0; i < itemsXMLList.Count; i++) {
				XmlNode itemXML = itemsXMLList[i];
				if (itemXML.Name == "prod") {
					int id = XmlDataAdapter.attrAsInt(itemXML, "id");
					XmlNode innerItemXML = _gameXML.getItem(id);
					XmlElement recipe = innerItemXML["recipes"];
					//if container - more
					if (recipe != null) {
						addItems(parentXML, XmlDataAdapter.getChildrenAsList(recipe));
					} else { //if item is ready product and just exists
						XmlDataAdapter.AppendExternalChild(parentXML, itemXML.Clone());
					}
				} else {
					XmlDataAdapter.AppendExternalChild(parentXML, itemXML.Clone());
				}

			}
		}

		/// <summary>
		/// Null entries are skipped. The hero and sale panels are destroyed whether or not they
		/// were created.
		/// </summary>
		public void free() {
			for (int i = 0; i < _itemsList.Count; i++) {
				TItem temp = _itemsList[i];
				if (temp != null) {
					temp.free();
				}
			}
			_itemsList.Clear();
			checkDontShowedNewItem();
			Object.Destroy(_clipHero);
			Object.Destroy(_salePanel);
		}

		/// <summary>
		/// Only shows the unlock window when the shop came after a level, no post is active, an
		/// unlock exists and that level is the highest open one.
		/// </summary>
		public void checkUnlockWindow() {
			//if there is no activePost
			if (_afterLocID != -1 && _posts.activePost == null) {
				//if there is unlock 
				if (_unlocksAll.activedUnlock != null && _afterLocID == _user.maxOpenLevelId) {
					_uiManager.showWindow<UnlockEpisodeWindow>(-1, delegate (Window sender, object result) {
					}).setData(_unlocksAll.activedUnlock.id, _user.maxOpenLevelId);
					_unlocksAll.updateUnlocks(_user.level);
				}
			}
			instance = null;
		}

		/// <summary>
		/// Removes at most one matching pair, compared by node reference, from the two static lists
		/// and then stops.
		/// </summary>
		private void checkDontShowedNewItem() {
			List<XmlNode> allNew = NewTechnicsWindow.new_item;
			List<XmlNode> savedAlreadySHowed = TShopDevice.saveShowedNewItem;

			int all = allNew.Count;
			int saved = savedAlreadySHowed.Count;

			for (int i = 0; i < all; i++) {
				for (int j = 0; j < saved; j++) {
					if (allNew[i] == savedAlreadySHowed[j]) {
						allNew.RemoveAt(i);
						savedAlreadySHowed.RemoveAt(j);
						return;
					}
				}
			}
		}

		void addHero() {
			Transform tr = _library.createMovieClip("ChoiceHero");
			_clipHero = tr.gameObject;
			_clipHero.transform.SetParent(clip.persLayer.transform);
			_clipHero.transform.localScale = Vector3.one;
			_clipHero.transform.localPosition = Vector3.zero;
			_heroPanel = _clipHero.GetComponent<ChoiceHeroPanel>();
			_heroPanel.goToAndStop(_user.hero);
			_heroPanel.OnClick = selectHeroWindow;
		}

		/// <summary>
		/// The previous hero is captured before the window opens. The user, the panel and the local
		/// server are updated only when a different hero comes back.
		/// </summary>
		void selectHeroWindow() {
			uint oldHero = _user.hero;
			_uiManager.showWindow<ChoiceHeroShopWindow>(-1, delegate (Window sender, object result) {
				uint currentId = (uint)result;
				if (oldHero != currentId) {
					_user.hero = currentId;
					_heroPanel.goToAndStop(currentId);
					LocalServer.instance.user.setHero(_user.hero);
				}
			});
		}

		/// <summary>
		/// Acts only if a shown item's XML type matches the sale item's type. The first device of
		/// that type becomes _currentShopItem, then the normal completion path runs.
		/// </summary>
		public void buySaleItem(int id) {
			MItem mitem = _user.items.find(id);
			bool found = false;
			for(int i = 0; i < _itemsList.Count; i++) {
				if(XmlDataAdapter.attrAsInt(_itemsList[i].itemXML, "type") == mitem.type) {
					found = true;
				}
			}
			if (found) {
				TItem it;
				for (int i = 0; i < _itemsList.Count; i++) {
					it = _itemsList [i];
					if (it != null) {
						TShopDevice item = it as TShopDevice;
						if (item.type == mitem.type) {
							_currentShopItem = item;
							break;
						}
					}
				}
				comleteBuiyng(id);
			}
		}

	}

	public class ShopItemInfo {
		public int id;
		public int type;
	}
}
