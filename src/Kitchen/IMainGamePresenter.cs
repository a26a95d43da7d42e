/*
 * Contract for the main game presenter: the pause button, application pause and kitchen finish.
 */
namespace Kitchen
{
	using Engine;
	using kitchenLib;

	public interface IMainGamePresenter : IWindowPresenter
	{
		void pausePressed();
		void setApplicationPause(bool pause);
		void kitchenFinished(KitchenResult kitchenResult);
	}
}
