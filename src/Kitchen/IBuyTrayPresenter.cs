/*
 * Contract for the tray purchase presenter: the close and buy button handlers.
 */
namespace Kitchen
{
	using Engine;

	public interface IBuyTrayPresenter : IWindowPresenter
	{
		void closePressed();
		void buyPressed();
	}
}
