namespace Kitchen
{
	using Engine.Localization;
	using utils;

	/// <summary>
	/// Seconds left as text for the countdowns of the Kitchen windows.
	/// </summary>
	public static class TimeTextExtensions
	{
		/// <summary>
		/// As a clock ("1:02:05") by default; with clock false as the two largest units (e.g. "2d 3h"),
		/// whose names DateFormater takes from the localisation texts.
		/// </summary>
		public static string SecToTime(this long seconds, bool clock = true, ILocalization localization = null)
		{
			return clock ? DateFormater.secToTimeString((int)seconds, ":") : DateFormater.getFormatedDuration(seconds, " ");
		}
	}
}
