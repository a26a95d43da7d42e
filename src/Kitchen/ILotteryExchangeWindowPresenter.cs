/*
 * Marker contract for the lottery exchange presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface ILotteryExchangeWindowPresenter : IWindowPresenter
	{
	}
}
