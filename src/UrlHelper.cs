/*
 * Builds a language-suffixed URL from a format string and opens it through Unity.
 */
using UnityEngine;

public static class UrlHelper
{
	public static void openLocalizedUrl(string format, string lang)
	{
		// English inserts nothing into the format; "de" inserts "_de" at {0}.
		if (lang == "en")
		{
			lang = string.Empty;
		}
		else
		{
			lang = "_" + lang;
		}
		Application.OpenURL(string.Format(format, lang));
	}
}
