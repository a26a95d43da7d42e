using System;

namespace utils
{
    public static class TimeHelper
    {
        /// <summary>
        ///     Seconds since 1970-01-01 UTC, now.
        /// </summary>
        public static long unixTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
