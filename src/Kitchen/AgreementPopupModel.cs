namespace Kitchen
{
	using Engine;
	using Engine.Localization;
	using UnityEngine;

	/// <summary>
	/// The agreement: the policy and terms links in the active language, and the agree that is kept.
	/// </summary>
	public class AgreementPopupModel : IWindowModel
	{
		public const string AGREED_KEY = "AGREEMENT_ACCEPTED";

		private readonly IUIManager _uiManager;
		private readonly ILanguageSource _languageSource;

		public AgreementPopupModel(IUIManager uiManager, ILanguageSource languageSource)
		{
			_uiManager = uiManager;
			_languageSource = languageSource;
		}

		public void init() { }

		public void destroy() { }

		public void showPrivacy()
		{
			UrlHelper.openLocalizedUrl(AppConstants.PRIVACY_POLICY_LINK, _languageSource.activeLanguage);
		}

		public void showTerms()
		{
			UrlHelper.openLocalizedUrl(AppConstants.TERMS_LINK, _languageSource.activeLanguage);
		}

		public void agree()
		{
			PlayerPrefs.SetInt(AGREED_KEY, 1);
			_uiManager.closeWindow(this, "ok");
		}
	}
}
