/*
 * Model for the rate-us window. It closes the window, or it records that the player rated and
 * opens the app's store page.
 */
namespace Kitchen
{
	using Engine;
	using UnityEngine;

	public class RateUSModel : IRateUSModel
	{
		private readonly IUIManager _uiManager;

		private const string RATEUS_FLAG = "rateus";

		public RateUSModel(IUIManager uiManager) 
		{
			_uiManager = uiManager;
		}

		#region IWindowModel
		public System.Action<string, object, object> OnChanged { get; set; }

		public void close() {
			_uiManager.closeWindow(this);
		}

		/// <summary>
		/// Stores 1 under "rateus", the key RateUSPopup reads, so a rated player never gets the
		/// window again.
		/// </summary>
		public void SetPlayerRateUS()
		{
			PlayerPrefs.SetInt(RATEUS_FLAG, 1);
			Application.OpenURL(AppConstants.STORE_PREFFIX + AppConstants.BUNDLE_ID);
		}

		public void init() {
		}

		public void destroy() {
		}
		#endregion
	}
}
