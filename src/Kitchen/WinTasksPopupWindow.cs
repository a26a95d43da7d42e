namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Tasks of a map: their progress and the rewards to collect.
	/// </summary>
	public class WinTasksPopupWindow : Window
	{
		public WinTasksPopupWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
