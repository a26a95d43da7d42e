namespace Kitchen
{
	using Engine;
	using Engine.Localization;
	using UnityEngine;
	using UnityEngine.UI;
	using utils;
	using Zenject;

	/// <summary>
	/// Settings view: sound and music toggles that switch TSounds, the login button's label and the
	/// buttons the presenter handles.
	/// </summary>
	public class SettingsWindowView : MonoBehaviour, IWindowView
	{
		public Toggle soundToggle;
		public Toggle musicToggle;
		public Text connectText;

		[Inject] private TSounds _sounds;
		[Inject] private ILocalization _localization;

		private SettingsWindowPresenter _presenter;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (SettingsWindowPresenter)presenter;
			soundToggle.isOn = _sounds.soundsOn;
			musicToggle.isOn = _sounds.musicOn;
			soundToggle.onValueChanged.AddListener(on => _sounds.soundsOn = on);
			musicToggle.onValueChanged.AddListener(on => _sounds.musicOn = on);
		}

		/// <summary>
		/// The presenter gets its model after the view's init, so the model is read here.
		/// </summary>
		void Start()
		{
			connectText.text = _localization[_presenter.model.isLoggedIn() ? "LOGOUT" : "LOGIN"];
		}

		public void connectPressed()
		{
			_presenter.connectPressed();
		}

		public void chooseLangPressed()
		{
			_presenter.chooseLangPressed();
		}

		public void communityPressed()
		{
			_presenter.communityPressed();
		}

		public void supportPressed()
		{
			_presenter.supportPressed();
		}

		public void privacyPressed()
		{
			_presenter.showPrivacy();
		}

		public void termsPressed()
		{
			_presenter.showTerms();
		}

		public void closePressed()
		{
			_presenter.closePressed();
		}
	}
}
