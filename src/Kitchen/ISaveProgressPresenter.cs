/*
 * Presenter contract of the save-progress prompt, handling the close and connect presses.
 */
namespace Kitchen
{
	using Engine;

	public interface ISaveProgressPresenter : IWindowPresenter
	{
		void closePressed();
		void connectPressed();
	}
}
