/*
 * Holds the PlayerPrefs key string for comics completion.
 */
namespace app
{
    public class PlayerPrefsConstants
    {
        public static string COMICS_PREFS_KEY = "Comics_Complete";
    }
}
