// Stand-in for UnityEngine (Unity's engine API): Application (platform, version, paths, OpenURL and Quit
// recorded, reachability, language, log events) with stand-in-only settable values, and the enums
// RuntimePlatform, SystemLanguage and NetworkReachability.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string _persistentDataPath;
        private static string _temporaryCachePath;
        private static RuntimePlatform _platform = RuntimePlatform.Android;
        private static string _version = "1.0.0";

        /// <summary>Stand-in-only: the URLs OpenURL was called with, in order.</summary>
        public static readonly List<string> openedUrls = new List<string>();

        /// <summary>Stand-in-only: how many times Quit was called.</summary>
        public static int quitCount;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static event LogCallback logMessageReceived;

        /// <summary>Settable (stand-in); Android by default, as the game is mobile.</summary>
        public static RuntimePlatform platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        /// <summary>Settable (stand-in); "1.0.0" by default.</summary>
        public static string version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>Settable (stand-in); the game's store id by default.</summary>
        public static string identifier { get; set; } = "com.ixtatia.restaurant";

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>Settable (stand-in); ReachableViaLocalAreaNetwork by default.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Settable (stand-in); English by default.</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>A folder under the system temp folder (created); settable (stand-in).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    _persistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
                }
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; }
        }

        /// <summary>A folder under the system temp folder (created); settable (stand-in).</summary>
        public static string temporaryCachePath
        {
            get
            {
                if (_temporaryCachePath == null)
                {
                    _temporaryCachePath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "cache");
                }
                Directory.CreateDirectory(_temporaryCachePath);
                return _temporaryCachePath;
            }
            set { _temporaryCachePath = value; }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
        }

        public static void Quit()
        {
            quitCount++;
        }

        /// <summary>No advertising id in the stand-in: returns false and never calls back, as an unsupported platform.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            return false;
        }

        internal static void raiseLog(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }
}
