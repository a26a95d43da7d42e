using sound;
using UnityEngine;

namespace utils
{
    /// <summary>
    /// The game's sound switch board: plays through the sound manager and keeps the music and sound
    /// settings in PlayerPrefs (on by default).
    /// </summary>
    public class TSounds
    {
        private const string MUSIC_KEY = "musicOn";
        private const string SOUNDS_KEY = "soundsOn";

        private readonly ISoundManager _soundManager;

        public TSounds(ISoundManager soundManager)
        {
            _soundManager = soundManager;
        }

        public bool musicOn
        {
            get { return PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1; }
            set
            {
                PlayerPrefs.SetInt(MUSIC_KEY, value ? 1 : 0);
                _soundManager.ToggleMuteMusic(!value);
            }
        }

        public bool soundsOn
        {
            get { return PlayerPrefs.GetInt(SOUNDS_KEY, 1) == 1; }
            set
            {
                PlayerPrefs.SetInt(SOUNDS_KEY, value ? 1 : 0);
                _soundManager.ToggleMuteSounds(!value);
            }
        }

        public void PlaySound(string soundName, int repeatCount = 0, bool isNotStopableSound = false, float volume = -1f)
        {
            if (soundsOn)
            {
                _soundManager.PlaySound(soundName, repeatCount, isNotStopableSound, volume);
            }
        }

        public void stopAllSounds()
        {
            _soundManager.StopAllSounds();
        }

        /// <summary>
        /// Applies the kept settings to the sound manager.
        /// </summary>
        public void UpdateAudioPreferences()
        {
            _soundManager.ToggleMuteMusic(!musicOn);
            _soundManager.ToggleMuteSounds(!soundsOn);
        }
    }
}
