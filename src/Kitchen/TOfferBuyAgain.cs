namespace Kitchen
{
	using Engine;
	using UnityEngine;
	using utils;
	using Zenject;

	/// <summary>
	/// Top-bar icon of the buy-again offer: active while the next payment's reward is multiplied
	/// (offerBuyAgain "c" above 1); a press opens the bank.
	/// </summary>
	public class TOfferBuyAgain : MonoBehaviour
	{
		public static TOfferBuyAgain instance;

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

		public bool active
		{
			get
			{
				var offer = app.Game.instance.user.offerBuyAgain;
				return offer != null && JsonDataAdapter.hasOwnProperty(offer, "c") && (int)offer["c"] > 1;
			}
		}

		public void show()
		{
			_icon.SetActive(true);
		}

		public void onClick()
		{
			BankModel.show(false, _uiManager, -1, null);
		}
	}
}
