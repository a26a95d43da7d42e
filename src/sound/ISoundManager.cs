/*
 * Declares music, sound playback and mute controls for kitchen and map screens.
 */
namespace sound
{
    public interface ISoundManager
    {
        void PlayKitchenMusic(int level);
        void PlayMapMusic(int currentPage);
        /// <summary>
        /// repeatCount defaults to 0, isNotStopableSound to false and volume to -1f. These defaults
        /// are filled in at each call site at compile time.
        /// </summary>
        void PlaySound(string soundName, int repeatCount = 0, bool isNotStopableSound = false, float volume = -1f);
        void StopAllSounds();
        void ToggleMuteMusic(bool mute);
        void ToggleMuteSounds(bool mute);
    }
}
