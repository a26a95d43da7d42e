namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Second offer window, opened from the energy shop and the down panel.
	/// </summary>
	public class TSecondOffer : Window
	{
		public TSecondOffer(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
