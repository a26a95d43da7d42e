namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Offer window of a message's offer action: the action data and the offer assets address.
	/// </summary>
	public class TOfferWin : Window
	{
		public TOfferWin(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
