/*
 * Marker presenter contract for the offer-after-bank window, adding no members.
 */
namespace Kitchen
{
	using Engine;

	public interface ITOfferAfterBankPresenter : IWindowPresenter
	{
	}
}
