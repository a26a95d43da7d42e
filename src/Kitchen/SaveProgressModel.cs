/*
 * Model for the save-progress window. setData computes the login reward from an xml node and
 * publishes it as an "fbReward" change, which the presenter must already be subscribed to. connect
 * starts a social login, and a successful callback hides the main menu's login button. close
 * passes "cancel" or "ok" to the UI manager.
 */
namespace Kitchen
{
	using Engine;
	using Zenject;
	using System.Xml;

	public class SaveProgressModel : ISaveProgressModel
	{
		[Inject] private readonly Social.ISocialManager _socialManager;
		[Inject] private readonly app.ILibrary _library;
		private readonly IUIManager _uiManager;

		public SaveProgressModel(IUIManager uiManager)	{
			_uiManager = uiManager;
		}

		public string error { get; private set; }

		public System.Action<string, object, object> OnChanged { get; set; }

		public void init() { }
		public void destroy() { }

		public void close(bool isCanceled) {
			_uiManager.closeWindow(this, isCanceled ? "cancel" : "ok");
		}

		public void connect() {
			_socialManager.login(fbLoginCallback);
		}

		/// <summary>
		/// A failed login changes nothing. On success, the main menu window is looked up and its
		/// view is cast to reach the login button.
		/// </summary>
		private void fbLoginCallback(bool loginResult) {
			if (!loginResult) {
				return;
			}

			var mainMenu = _uiManager.findWindow(typeof(MainMenuWindow));
			((IMainMenuView)mainMenu.view).hideFbLogInButton();
		}

		/// <summary>
		/// The only event this model raises, sent once with a null old value, so it is lost if no
		/// handler is attached yet.
		/// </summary>
		public void setData(XmlNode rewardNode) {
			SavePanelData data = RewardCalculation.CalculateReward(rewardNode, _library);
			
			WindowModelHelper.safeCall(OnChanged, "fbReward", null, data);
		}
	}
}
