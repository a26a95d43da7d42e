/*
 * Holds the analytics event names used by AdjustController, plus a private table that maps each
 * name to the token string passed to AdjustEvent. GetPlural performs that lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AdjustConstants
{
	public const string REV_EVENTS = "rev.events";
	public const string REVENUE = "revenue";
	public const string FB_LOGIN = "fb_login";
	public const string TUTORIAL_COMPLETE = "tutorial_complete";
	public const string FIRST_PURCHASE = "first_purchase";
	public const string LEVEL5_COMPLETE = "level5_complete";
	public const string LEVEL10_COMPLETE = "level10_complete";

	static Dictionary<string, string> _dict = new Dictionary<string, string>()
	{
		{ REV_EVENTS, "m1atkr" },
		{ REVENUE, "29gjov" },
		{ FB_LOGIN, "hslnyl" },
		{ TUTORIAL_COMPLETE, "5lu9bt" },
		{ FIRST_PURCHASE, "vrtmz6" },
		{ LEVEL5_COMPLETE, "jjvq13"},
		{ LEVEL10_COMPLETE, "w2ivm2" }
	};

	public static string GetPlural(string word)
	{
		string pluralName;

		// TryGetValue returns null for a name not in the table instead of throwing. Every constant
		// above has an entry. A null word throws ArgumentNullException.
		if (_dict.TryGetValue(word, out pluralName))
		{
			return pluralName;
		}

        return null;
	}
}
