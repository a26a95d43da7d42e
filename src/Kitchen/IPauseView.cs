/*
 * Pause view contract that adds a tooltip for an item that cannot be bought.
 */
namespace Kitchen
{
	using Engine;
	using Models;

	public interface IPauseView : IWindowView
	{
		void showCantBuyItemTooltip(MItem item);
	}
}
