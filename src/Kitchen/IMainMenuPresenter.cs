namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Main menu presenter: the pending map scroll, reset to None once the scroll is done.
	/// </summary>
	public interface IMainMenuPresenter : IWindowPresenter
	{
		ScrollMapDirection scrollDirection { get; set; }
	}
}
