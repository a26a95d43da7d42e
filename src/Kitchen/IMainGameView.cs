/*
 * Contract for the main game view, which shows a kitchen from start data.
 */
namespace Kitchen
{
	using Engine;

	public interface IMainGameView : IWindowView
	{
		void showKitchen(StartKitchenData startData);
	}
}
