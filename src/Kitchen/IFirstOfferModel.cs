/*
 * Contract for the first offer model: buying by purchase id, or closing.
 */
namespace Kitchen
{
	using Engine;

	public interface IFirstOfferModel : IWindowModel, IObservable
	{
		void buy(string purchaseId);
		void close();
	}
}
