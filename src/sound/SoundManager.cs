/*
 * Implements ISoundManager on Master Audio's static API. Music switches between two named
 * playlists, sounds are fire-and-forget, and muting flips Master Audio's global playlist and mixer
 * flags.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace sound
{
    /// <summary>
    /// Plays sounds and music through Master Audio; lives on the Sound/SoundManager prefab.
    /// </summary>
    public class SoundManager : MonoBehaviour, ISoundManager
    {
        private const string KITCHEN_PLAYLIST = "kitchen";
        private const string MAP_PLAYLIST = "map";

        public void PlayKitchenMusic(int level)
        {
            MasterAudio.StartPlaylist(KITCHEN_PLAYLIST);
        }

        public void PlayMapMusic(int currentPage)
        {
            MasterAudio.StartPlaylist(MAP_PLAYLIST);
        }

        public void PlaySound(string soundName, int repeatCount = 0, bool isNotStopableSound = false, float volume = -1f)
        {
            // repeatCount counts extra plays: 0 plays once and 2 plays three times. All of them
            // start in the same frame, so they overlap.
            for (int i = 0; i <= repeatCount; i++)
            {
                // A negative volume, such as the default -1, means full volume, 1.
                MasterAudio.PlaySoundAndForget(soundName, volume < 0 ? 1f : volume);
            }
        }

        public void StopAllSounds()
        {
            MasterAudio.StopMixer();
        }

        public void ToggleMuteMusic(bool mute)
        {
            MasterAudio.PlaylistsMuted = mute;
        }

        public void ToggleMuteSounds(bool mute)
        {
            MasterAudio.MixerMuted = mute;
        }
    }
}
