/*
 * Model contract of the beginner's kit offer: buy by purchase id, or close as canceled or not.
 */
namespace Kitchen
{
	using Engine;

	public interface IOfferBeginnersKitModel : IWindowModel
	{
		void buy(string purchaseId);
		void close(bool isCanceled);
	}
}
