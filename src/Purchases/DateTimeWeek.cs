using System;

namespace utils
{
	public static class DateTimeWeek
	{
		/// <summary>
		/// Midnight of the day the week containing dt starts on (same Kind as dt).
		/// </summary>
		public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
		{
			int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
			return dt.Date.AddDays(-diff);
		}
	}
}
