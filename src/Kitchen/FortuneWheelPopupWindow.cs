namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Fortune wheel opened by the lobby rewarded ad (AdsViewController).
	/// </summary>
	public class FortuneWheelPopupWindow : Window
	{
		public FortuneWheelPopupWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) :
			base(model, view, presenter)
		{ }
	}
}
