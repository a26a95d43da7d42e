/*
 * Contract for the main menu model: showing the start screen and opening the shop.
 */
namespace Kitchen
{
	using Engine;

	public interface IMainMenuModel : IWindowModel, IObservable
	{
		void ShowStartScreen();
		void openShop();
	}
}
