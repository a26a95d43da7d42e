/*
 * Message box model that reports whether a purchase succeeded. setData picks the localized title,
 * text and button caption by outcome. close passes "cancel" or "ok" to the UI manager as the
 * window's result.
 */
namespace Kitchen
{
	using UnityEngine;
	using Engine;
	using Engine.Localization;

	public class PurchaseResultModel : IMessageBoxModel
	{
		private readonly IUIManager _uiManager;
		private readonly ILocalization _localization;
		public PurchaseResultModel(
			IUIManager uiManager, ILocalization localization)
		{
			_uiManager = uiManager;
			_localization = localization;
		}

		public System.Action<string, object, object> OnChanged { get; set; }

		public void init() { }
		public void close(bool isCanceled) {
			_uiManager.closeWindow(this, isCanceled ? "cancel" : "ok");
		}
		public bool disableClose {
			get; set;
		}

		/// <summary>
		/// Success reads the PURCHASE_SUCCESS keys with a NEXT button, and failure reads the
		/// PURCHASE_FAIL keys with an OKEY button.
		/// </summary>
		public void setData(bool isSuccess) {
			this.isSuccess = isSuccess;
			title = _localization[isSuccess ? "PURCHASE_SUCCESS_TITLE" : "PURCHASE_FAIL_TITLE"];
			text = _localization[isSuccess ? "PURCHASE_SUCCESS_MESSAGE" : "PURCHASE_FAIL_MESSAGE"];
			closeButtonText = _localization[isSuccess ? "NEXT" : "OKEY"];
		}

		public void destroy() {}

		public string title { get; private set; }
		public string text  { get; private set; }
		public string closeButtonText { get; private set; }
		public bool isSuccess { get; private set; }
	}
}
