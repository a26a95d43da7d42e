/*
 * Contract for the lottery exchange model: closing and performing the exchange.
 */
namespace Kitchen
{
	using Engine;

	public interface ILotteryExchangeWindowModel : IWindowModel
	{
		void close();
		void onExchange();
	}
}
