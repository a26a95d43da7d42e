/*
 * Observable start screen model contract: login state, logging in and out, and starting the game.
 */
namespace Kitchen
{
	using Engine;

	public interface IStartScreenModel : IWindowModel, IObservable
	{
		bool IsLoggedIn();
		void startGame();
		void LogIn();
		void LogOut();
	}
}
