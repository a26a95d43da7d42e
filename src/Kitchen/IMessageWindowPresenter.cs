/*
 * Message window presenter contract: exposes its model and closes the window, passing a level
 * number.
 */
namespace Kitchen
{
	using Engine;

	public interface IMessageWindowPresenter : IWindowPresenter
	{
		MessageWindowModel model { get; }
		void closePressed(int level);
	}
}
