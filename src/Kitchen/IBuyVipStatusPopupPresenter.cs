/*
 * Contract for the VIP status popup presenter: the close and buy handlers.
 */
namespace Kitchen
{
	using Engine;

	public interface IBuyVipStatusPopupPresenter : IWindowPresenter
	{
		void closePressed();
		void buyVip();
	}
}
