/*
 * Model contract for the offer after losing: buy by purchase id, or close as canceled or not.
 */
namespace Kitchen
{
	using Engine;

	public interface IOfferAfterLoseModel : IWindowModel
	{
		void buy(string purchaseId);
		void close(bool isCanceled);
	}
}
