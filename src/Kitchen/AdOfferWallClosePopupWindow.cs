namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Shown when the offerwall closes: its reward arrives later (AdsViewController).
	/// </summary>
	public class AdOfferWallClosePopupWindow : Window
	{
		public AdOfferWallClosePopupWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) :
			base(model, view, presenter)
		{ }
	}
}
