/*
 * Model for the settings window. connect logs in or out through the social manager, and the window
 * closes after either. chooseLang opens the language window and closes settings only when a
 * language result comes back. Community, support, privacy and terms each open a URL or a mail.
 * Support also sends resource logs and may start server polling. Banners come from the banner xml.
 * redirectByUrl opens the store page only when the target app is not installed.
 */
namespace Kitchen
{
	using System.Collections.Generic;
	using Engine;
	using Social;
	using Engine.Time;
	using UnityEngine;
	using LogSupport;
	using System.Xml;
	using Engine.Localization;
	using Zenject;
	using utils;
	using Xmls;
	using app;

	public class SettingsWindowModel : ISettingsWindowModel
	{
		[Inject] private readonly FlashVars _flashVars;
		[Inject] private readonly ITime _time;
		[Inject] private readonly ILanguageSource _languageSource;
		[Inject] private readonly LogManager _logManager;
		[Inject] private readonly IResourcesAccruingController _accruingController;
		private readonly IUIManager _uiManager;
		private readonly ISocialManager _socialManager;
		private readonly BannersXmlWrapper _bannersXML;

		public SettingsWindowModel(
			IUIManager uiManager,
			ISocialManager socialManager,
			BannersXmlWrapper bannersXML,
			ILanguageSource languageSource)
		{
			_uiManager = uiManager;
			_socialManager = socialManager;
			_bannersXML = bannersXML;
			_languageSource = languageSource;
		}

		#region window model
		public System.Action<string, object, object> OnChanged { get; set; }

		public bool isLoggedIn () {
			return _socialManager.isLoggedIn;
		}

		public void init() { }

		public void destroy() { }

		/// <summary>
		/// Toggles login state; a logout closes the window at once, a login in its callback.
		/// </summary>
		public void connect() {
			if (!_socialManager.isLoggedIn) {
				// isLoggedIn here resolves to the private overload taking a bool, not the public
				// property-like method, so it serves as the login callback.
				_socialManager.login(isLoggedIn);
			}
			else {
				_socialManager.logout();
				_uiManager.closeWindow(this);
			}
		}

		/// <summary>
		/// A login that switches the profile has closed every window already.
		/// </summary>
		private void isLoggedIn (bool success) {
			// The window closes on both success and failure, but only if a settings window is
			// still open.
			if (_uiManager.findWindow(typeof(SettingsWindow)) != null) {
				_uiManager.closeWindow(this);
			}
		}

		public void close() {
			_uiManager.closeWindow(this);
		}

        public void chooseLang() {
            // The settings window stays open while the language window is shown. A non-null result
            // closes settings and passes that result on as its own.
            _uiManager.showWindow(typeof(LangsWindow), -1, (sender, done) =>
            {
                if (done != null)
                {
                    _uiManager.closeWindow(this, done);
                }
            });
        }

		public void goCommunity() {
            Application.OpenURL(_flashVars.getVar(FlashVars.GROUP_LINK).ToString());
			_uiManager.closeWindow(this);
		}

		public void goSupport() {
			startSendResoursesLog();

            // Online sessions take the date from the flash vars timestamp. Offline sessions take
            // it from the local server's unix time, while timestamp always comes from ITime.
            var date = app.Game.instance.isOnline ? 
				_flashVars.getVar(FlashVars.CURRENT_TIMESTAMP).ToString() : Server.LocalServer.instance.unixTime.ToString();
			var timestamp = _time.unixTimeStamp().ToString();
			var email = AppConstants.SUPPORT_EMAIL; 
			var userID = _flashVars.getVar(FlashVars.USER_ID).ToString(); 
			var language = _languageSource.activeLanguage;
			MailClient.send(date, timestamp, email, userID, language);
		}

		private void startSendResoursesLog()
		{
			// Logs are sent on every support press, but polling starts only while the accruing
			// controller allows requests, the same flag that enables the support button.
			_logManager.sendLogs(SendLogController.SendLogType.RESOURSES);

			if (_accruingController.allowSendRequest)
			{
				_accruingController.startPollingServer();
			}
		}

		public bool isSupportButtonEnable()
		{
			return _accruingController.allowSendRequest;
		}

		public string userId() {
			return _flashVars.getVar(FlashVars.USER_ID).ToString();
		}

		public List<XmlNode> banners() {
			return _bannersXML.getBanners();
		}

		/// <summary>
		/// When the app is installed nothing happens here.
		/// </summary>
		public void redirectByUrl(string bundleId, string ios_scheme_id)
		{
			var isInstalled = RedirectUtils.IsAppInstalled(bundleId, ios_scheme_id);
			if (!isInstalled)
			{
				Application.OpenURL(AppConstants.STORE_PREFFIX + bundleId);
			}
		}

		public void showPrivacy()
		{
			// The active language fills the link's format placeholder.
			Application.OpenURL(string.Format(
                        AppConstants.PRIVACY_POLICY_LINK_2, _languageSource.activeLanguage));
        }

		public void showTerms()
		{
			Application.OpenURL(string.Format(
                    AppConstants.TERMS_LINK_2, _languageSource.activeLanguage));
        }
		#endregion //window model
	}
}
