using System;

namespace Engine.Time
{
    public interface ITime
    {
        /// <summary>
        ///     Milliseconds since the application started.
        /// </summary>
        int getTimer();

        /// <summary>
        ///     Seconds since 1970-01-01 UTC, now.
        /// </summary>
        int unixTimeStamp();

        /// <summary>
        ///     Seconds from 1970-01-01 to the date; the date is read as UTC whatever its Kind.
        /// </summary>
        int unixTimeStamp(DateTime date);
    }

    /// <summary>
    ///     The application clock (Unity's real time since start-up) and the calendar clock.
    /// </summary>
    public class Time : ITime
    {
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1);

        public int getTimer()
        {
            return (int)(UnityEngine.Time.realtimeSinceStartup * 1000);
        }

        public int unixTimeStamp()
        {
            return unixTimeStamp(DateTime.UtcNow);
        }

        public int unixTimeStamp(DateTime date)
        {
            return (int)((date.Ticks - _epoch.Ticks) / TimeSpan.TicksPerSecond);
        }
    }
}
