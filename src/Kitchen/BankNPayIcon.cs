namespace Kitchen
{
	using Engine;
	using Engine.Localization;
	using UnityEngine;
	using Zenject;

	/// <summary>
	/// Top-bar icon of the bank's N-pay bonus offer: shown while the offer is active for a logged-in
	/// player, hidden on logout; a press opens the bank.
	/// </summary>
	public class BankNPayIcon : MonoBehaviour
	{
		public static BankNPayIcon instance;

		[SerializeField] private GameObject _icon;

		[Inject] private IUIManager _uiManager;

		void Awake()
		{
			instance = this;
			_icon.SetActive(false);
		}

		void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		public void initialize(ILanguageSource languageSource)
		{
			_icon.SetActive(true);
		}

		/// <summary>
		/// Hides the icon; the instance stays, so a later login can show it again.
		/// </summary>
		public void destroy()
		{
			_icon.SetActive(false);
		}

		public void onClick()
		{
			BankModel.show(true, _uiManager, -1, null);
		}
	}
}
