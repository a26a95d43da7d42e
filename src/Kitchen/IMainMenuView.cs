namespace Kitchen
{
	using Engine;

	/// <summary>
	/// The main menu's map screen as Game and the save-progress window reach it.
	/// </summary>
	public interface IMainMenuView : IWindowView
	{
		void deleteCurrentMap();
		void hideFbLogInButton();
	}
}
