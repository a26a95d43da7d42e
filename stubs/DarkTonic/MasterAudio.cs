// Stand-in for DarkTonic Master Audio (the audio plug-in the sound manager drives): no audio output;
// it records what plays. Stand-in-only: played (each sound started, in order), playlist (the
// playlist playing, null when stopped).
using System.Collections.Generic;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static readonly List<string> played = new List<string>();
        public static string playlist;

        public static bool MixerMuted { get; set; }
        public static bool PlaylistsMuted { get; set; }

        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f)
        {
            played.Add(sType);
            return true;
        }

        public static void StopMixer()
        {
        }

        public static void StartPlaylist(string playlistName)
        {
            playlist = playlistName;
        }

        public static void StopPlaylist()
        {
            playlist = null;
        }
    }
}
