namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Unlock-episode (road block) window; its model, presenter and view are in UnlockEpisodeWindow.cs.
	/// </summary>
	public class UnlockEpisodeWindow : Window
	{
		public UnlockEpisodeWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
