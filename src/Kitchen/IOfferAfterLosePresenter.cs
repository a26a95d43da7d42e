/*
 * Presenter contract of the offer after losing: forwards close presses and buy presses with a
 * purchase id.
 */
namespace Kitchen
{
	using Engine;

	public interface IOfferAfterLosePresenter : IWindowPresenter
	{
		void closePressed();
		void buyPressed(string purchaseId);
	}
}
