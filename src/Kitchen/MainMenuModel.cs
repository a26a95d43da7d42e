/*
 * Main menu model that opens the start screen window or starts the shop through the game. init
 * notifies observers once with an empty field name and null values instead of a specific property.
 */
using Engine;
using Kitchen;
using Models;

namespace Kitchen {
	public class MainMenuModel : IMainMenuModel {
		IUIManager _uiManager;
		readonly IMUser _user;
		readonly app.IGame _game;

		public MainMenuModel(IUIManager uiManager, IMUser user, app.IGame game) {
			_uiManager = uiManager;
			_user=user;
			_game=game;
		}

		//region IObservable
		public System.Action<string, object, object> OnChanged { get; set; }
		//endregion
				
		public void init() {
			OnChanged.safeCall(string.Empty, null, null);
		}

		public void ShowStartScreen() {
			_uiManager
					.showWindow(typeof(TStartScreenWindow))
			;
		}

		public void destroy() {
		}

		//region IMainMenuModel
		public void openShop() {
			_game.startShop();
		}
		//endregion
	}
}
