namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Viral quest window, opened from the down panel's get-for-free button.
	/// </summary>
	public class TViralQuest : Window
	{
		public TViralQuest(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
