namespace Kitchen
{
	using app;

	/// <summary>
	/// Texts with a count: %COUNT% takes the number and %OVA% the Russian word ending for it
	/// ("" for 1, "а" for 2-4, "ов" for 0, 5-20 and so on); texts without %OVA% just take the number.
	/// </summary>
	public static class StringUtils
	{
		public static string getTextWithEndingOvA(string key, int count)
		{
			int tens = count % 100;
			int units = count % 10;
			string ending = (tens >= 11 && tens <= 14) || units == 0 || units >= 5 ? "ов" : (units == 1 ? string.Empty : "а");
			return Game.instance.getText(key).Replace("%COUNT%", count.ToString()).Replace("%OVA%", ending);
		}
	}
}
