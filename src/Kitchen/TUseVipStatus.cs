namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Shown while the VIP status is active.
	/// </summary>
	public class TUseVipStatus : Window
	{
		public TUseVipStatus(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
