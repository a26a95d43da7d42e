/*
 * Observable pause menu model contract: reads and toggles sound and music mute, switches options,
 * buys in-game boosters, and goes to the map, replays or closes.
 */
namespace Kitchen
{
	using Engine;
	using Models;

	public interface IPauseModel : IWindowModel, IObservable
	{
		MItem cantBuyItem { get; set; }
		bool GetSoundPrefs();
		bool GetMusicPrefs();
		void ToggleMuteSounds();
		void ToggleMuteMusic();
		void gotoMap();
		void replay();
		void close();
		void optionChanged(Option option, bool stateOn);
		void ingameBoosterBuy(int boosterId);
	}
}
