/*
 * Contract for the main game model: start data, pausing, application pause, and receiving the
 * kitchen result.
 */
namespace Kitchen
{
	using Engine;
	using kitchenLib;

	public interface IMainGameModel : IWindowModel, IObservable
	{
		StartKitchenData startData { get; set; }
		void pause();
		void setApplicationPause(bool pause);
		void kitchenFinished(KitchenResult kitchenResult);
	}
}
