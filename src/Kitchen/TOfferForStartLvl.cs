namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Start-level offer window: the payment of offer 1004.
	/// </summary>
	public class TOfferForStartLvl : Window
	{
		public TOfferForStartLvl(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
