/*
 * Presenter contract that the beginner's kit offer view calls with close and buy presses.
 */
namespace Kitchen
{
	using Engine;

	public interface IOfferBeginnersKitPresenter : IWindowPresenter
	{
		void closePressed();
		void buyPressed(string purchaseId);
	}
}
