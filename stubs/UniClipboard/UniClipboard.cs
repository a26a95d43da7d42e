// Stand-in for the UniClipboard plug-in (the device's text clipboard): one text clipboard for the
// whole process.

public class UniClipboard
{
    private static string _text = string.Empty;

    public static void SetText(string str)
    {
        _text = str;
    }

    public static string GetText()
    {
        return _text;
    }
}
