/*
 * Window model for buying a tray item with money. The price is the item XML's money attribute. A
 * short balance closes the window with no result and shows the no-currency alert. Otherwise the
 * server purchase runs, and its success callback updates the user locally and closes the window
 * with the item.
 */
using Engine;
using Models;
using Purchases;
using app;
using UnityEngine.Events;
using utils;

namespace Kitchen {
	public class BuyTrayModel : IBuyTrayModel {
		readonly IUIManager _uiManager;

		readonly IMUser _user;
		readonly IGame _game;
		readonly Net.IServerFacade _serverFacade;
		readonly TSounds _tSounds;

		public BuyTrayModel(IUIManager uiManager, IMUser user, IGame game, Net.IServerFacade serverFacade, TSounds tSounds) {
			_uiManager = uiManager;
			_user = user;
			_game = game;
			_serverFacade = serverFacade;
			_tSounds = tSounds;
		}

		public itemsLib.TItem item { get; private set; }

		public System.Action<string, object, object> OnChanged { get; set; }

		public void init() {
		}

		public void destroy() {
		}

		public void setData(itemsLib.TItem item) {
			this.item = item;
		}

		public void close(object result = null) {
			_uiManager.closeWindow(this, result);
		}

		/// <summary>
		/// The item count and the money change only inside the server callback, so the local
		/// balance changes only after the server responds. Technic items also send an in-app
		/// purchase event with the spent money.
		/// </summary>
		public void buy() {
			var price = item.itemXML.attrAsInt("money");
			if (_user.money < price) {
				close();
				_game.showNoValuteAlert(false);
			} else {
				_serverFacade.itemsBuy(res => {
					var obj = _user.items.find(item.itemId);
					obj.count++;
					_user.money -= price;
					if (obj.isTechnic) {
						analytics.DevToDevController.instance.inAppPurchase(Game.instance.getText("ITEMS_PROD_ID_" + item.itemId), "technic", 1, new System.Collections.Generic.Dictionary<string, int>{{"money", price}});
					}
					_tSounds.PlaySound(sound.SoundConstants.BUY, 0);
					close(item);
				}, null, item.itemId.ToString());
			}
		}

	}
}
