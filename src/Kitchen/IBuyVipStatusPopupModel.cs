/*
 * Contract for the VIP status popup model: closing and buying VIP.
 */
namespace Kitchen
{
	using Engine;

	public interface IBuyVipStatusPopupModel : IWindowModel
	{
		void close();
		void buyVip();
	}
}
