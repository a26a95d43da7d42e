/*
 * Presenter contract for the new technics window: handles the close and go-to-shop presses.
 */
namespace Kitchen
{
	using Engine;

	public interface INewTechnicsPresenter : IWindowPresenter
	{
		void closePressed();
		void toShopPressed();
	}
}
