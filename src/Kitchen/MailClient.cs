namespace Kitchen
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Opens the device's mail program with a support letter that names the player and the time.
	/// </summary>
	public static class MailClient
	{
		public static void send(string date, string timestamp, string email, string userId, string language)
		{
			var body = "User: " + userId + "\nDate: " + date + "\nTime: " + timestamp + "\nLanguage: " + language;
			Application.OpenURL("mailto:" + email + "?subject=" + Uri.EscapeDataString("Support " + userId) + "&body=" + Uri.EscapeDataString(body));
		}
	}
}
