namespace utils
{
    /// <summary>
    ///     Durations as text. The unit names come from setStrings (Game sets them from the texts
    ///     SECONDS, MINETS, HOUR, DAY and YEAR once they are loaded).
    /// </summary>
    public static class DateFormater
    {
        private const long MINUTE = 60;
        private const long HOUR = 60 * MINUTE;
        private const long DAY = 24 * HOUR;
        private const long YEAR = 365 * DAY;

        private static string _seconds = "s";
        private static string _minutes = "m";
        private static string _hours = "h";
        private static string _days = "d";
        private static string _years = "y";

        public static void setStrings(string seconds, string minutes, string hours, string days, string years)
        {
            _seconds = seconds;
            _minutes = minutes;
            _hours = hours;
            _days = days;
            _years = years;
        }

        /// <summary>
        ///     The two largest units of the duration, each as the number followed by its unit name,
        ///     joined by the separator; the first is the largest unit that is not 0, and below a
        ///     minute they are minutes and seconds. 93784 s with "^" and the default names gives
        ///     "1d^2h".
        /// </summary>
        public static string getFormatedDuration(long seconds, string separator)
        {
            if (seconds >= YEAR)
            {
                return seconds / YEAR + _years + separator + seconds % YEAR / DAY + _days;
            }

            if (seconds >= DAY)
            {
                return seconds / DAY + _days + separator + seconds % DAY / HOUR + _hours;
            }

            if (seconds >= HOUR)
            {
                return seconds / HOUR + _hours + separator + seconds % HOUR / MINUTE + _minutes;
            }

            return seconds / MINUTE + _minutes + separator + seconds % MINUTE + _seconds;
        }

        /// <summary>
        ///     A clock reading: minutes and two-digit seconds, with hours in front from an hour up
        ///     ("1:02:05"); 65 with ":" gives "1:05". Below 0 reads as 0.
        /// </summary>
        public static string secToTimeString(int seconds, string separator)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }

            int hours = seconds / 3600;
            int minutes = seconds / 60 % 60;
            var rest = separator + (seconds % 60).ToString("00");
            return hours > 0 ? hours + separator + minutes.ToString("00") + rest : minutes + rest;
        }
    }
}
