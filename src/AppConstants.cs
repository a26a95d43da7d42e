/*
 * Holds app-wide static settings: link templates, store and bundle identifiers, a support address,
 * a prefs key name, timing values in seconds, social login permissions and the platform name.
 */
using System.Collections.Generic;

public class AppConstants
{
    // external urls
    public static string PLAY_STORE_LINK = "https://play.google.com/store/apps/details?id=";

    public static string PRIVACY_POLICY_LINK = "https://www.brivirio.example/downloads/privacy_policy{0}.html";
    public static string TERMS_LINK = "https://www.brivirio.example/downloads/terms_of_service{0}.html";
	public static string PRIVACY_POLICY_LINK_2 = "http://www.brivirio.example/{0}/privacy";
	public static string TERMS_LINK_2 = "http://www.brivirio.example/{0}/terms";

    public static string BUNDLE_ID = "com.ixtatia.restaurant";

    public static string SUPPORT_EMAIL = "support_restaurant@ixtatia.example";

    public static string STORE_PREFFIX = "market://details?id=";

    public static string INSTALL_TIME = "appInstallTime";

    public static int TIME__MINIMUM_TO_SYNC_PROGRESS = 30; // sec
    /// <summary>
    /// 10 * 60 gives 600 seconds, so ten minutes pass between polls.
    /// </summary>
    public static int TIME__POLLING_RESOURSES_FREQUENCY = 10 * 60; // sec

    public static int MIN_SYNC_TIME = 30; //sec

    /// <summary>
    /// This is one shared, mutable list, so a change made through any reference is seen by every
    /// reader.
    /// </summary>
    public static List<string> FB_USER_PERMITIONS = new List<string>
    {
        "public_profile", "email", "user_friends"
    };

    public static string PLATFORM = "android";
}
