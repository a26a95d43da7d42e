namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Tournament information window, opened from a message.
	/// </summary>
	public class TTournamentInfo : Window
	{
		public TTournamentInfo(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
