namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Shown when a shop device is already at its top level.
	/// </summary>
	public class TMaxItemWindow : Window
	{
		public TMaxItemWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
