/*
 * Start screen presenter contract that mirrors its model's login, logout and start-game actions.
 */
namespace Kitchen
{
	using Engine;

	public interface IStartScreenPresenter : IWindowPresenter
	{
		IStartScreenModel model { get; }
		bool IsLoggedIn();
		void StartGame();
		void LogIn();
		void LogOut();
	}
}
