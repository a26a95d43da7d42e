// Stand-in for the AppsFlyer SDK: nothing is sent; tracked events are recorded in order in the
// stand-in-only events list (name and values).
using System.Collections.Generic;

public static class AppsFlyer
{
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> events =
        new List<KeyValuePair<string, Dictionary<string, string>>>();
    public static string devKey;
    public static string appId;

    public static void setAppsFlyerKey(string key) { devKey = key; }
    public static void setAppID(string id) { appId = id; }
    public static void init(string key, string callbackObject) { devKey = key; }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
    }
}
