/*
 * Observable model contract of the offer after the bank: buy by purchase id, or close.
 */
namespace Kitchen
{
	using Engine;

	public interface ITOfferAfterBankModel : IWindowModel, IObservable
	{
		void buy(string purchseId);
		void close();
	}
}
