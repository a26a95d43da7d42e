/*
 * Presenter contract for the no-connection window, handling only the close press.
 */
namespace Kitchen
{
	using Engine;

	public interface INoConnectionPresenter : IWindowPresenter
	{
		void closePressed();
	}
}
