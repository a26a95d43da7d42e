namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Shown after a security post was opened with keys.
	/// </summary>
	public class TOpenBlockpostWindow : Window
	{
		public TOpenBlockpostWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter)
		{
		}
	}
}
