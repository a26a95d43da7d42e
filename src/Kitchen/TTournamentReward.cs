namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Tournament reward window: the reward a message hands over.
	/// </summary>
	public class TTournamentReward : Window
	{
		public TTournamentReward(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
