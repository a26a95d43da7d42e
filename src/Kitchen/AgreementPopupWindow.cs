namespace Kitchen
{
	using Engine;
	using UnityEngine;

	/// <summary>
	/// Asks a returning player once to accept the privacy policy and the terms of service.
	/// </summary>
	public class AgreementPopupWindow : Window
	{
		public AgreementPopupWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}

		/// <summary>
		/// Opens the window unless the player has already agreed.
		/// </summary>
		public static void show(IUIManager uiManager)
		{
			if (PlayerPrefs.GetInt(AgreementPopupModel.AGREED_KEY, 0) == 0)
			{
				uiManager.showWindow(typeof(AgreementPopupWindow));
			}
		}
	}
}
