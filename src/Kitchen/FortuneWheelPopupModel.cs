/*
 * Either closes the wheel plainly or hands a won prize to the ads controller. It also exposes the
 * ads XML wrapper so the presenter can read the prize tables. The model keeps no state that
 * changes between calls.
 */
namespace Kitchen
{
	using System;
	using advertising;
	using Engine;
	using Xmls;

	/// <summary>
	/// Fortune wheel opened by the lobby rewarded ad; the prize it stops on opens the reward popup.
	/// </summary>
	public class FortuneWheelPopupModel : IFortuneWheelPopupModel
	{
		private readonly IUIManager _uiManager;
		private readonly AdvertismentXmlWrapper _advertismentXml;
		private readonly AdsViewController _adsViewController;

		public Action<string, object, object> OnChanged { get; set; }

		public FortuneWheelPopupModel(IUIManager uiManager, AdvertismentXmlWrapper advertismentXml,
			AdsViewController adsViewController)
		{
			_uiManager = uiManager;
			_advertismentXml = advertismentXml;
			_adsViewController = adsViewController;
		}

		public void init() { }

		public void destroy() { }

		public void close()
		{
			_uiManager.closeWindow(this);
		}

		/// <summary>
		/// Closes the wheel first, then asks the ads controller for the reward window tagged
		/// "lobby_icon". The gold flag chooses gold over money, and awardValue is the amount.
		/// </summary>
		public void showReward(bool gold, int awardValue)
		{
			_uiManager.closeWindow(this);
			_adsViewController.showChiefRewardWindow("lobby_icon", gold, awardValue);
		}

		public AdvertismentXmlWrapper advertismentXmlWrapper()
		{
			return _advertismentXml;
		}
	}
}
