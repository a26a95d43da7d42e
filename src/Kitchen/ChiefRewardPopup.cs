namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Chef reward popup shown after a rewarded ad or offerwall credit (AdsViewController).
	/// </summary>
	public class ChiefRewardPopup : Window
	{
		public ChiefRewardPopup(IWindowModel model, IWindowView view, IWindowPresenter presenter) :
			base(model, view, presenter)
		{ }
	}
}
