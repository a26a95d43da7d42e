// Stand-in for UnityEngine (Unity's engine API): Screen (size and dpi settable, 1080x1920 by default)
// and SystemInfo (values of the machine the stand-in runs on; the device id is stable per machine).
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1080;

        public static int height { get; set; } = 1920;

        public static float dpi { get; set; } = 420f;
    }

    public static class SystemInfo
    {
        private static string _deviceUniqueIdentifier;

        /// <summary>A hex id derived from the machine and user names, the same on every run.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_deviceUniqueIdentifier == null)
                {
                    var hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    _deviceUniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return _deviceUniqueIdentifier;
            }
        }

        public static string deviceModel
        {
            get { return "StandIn " + Environment.MachineName; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }
    }
}
