/*
 * Exports and restores a fixed set of PlayerPrefs string values through the system clipboard.
 * getProgress writes one "KEY: value" line per key, in array order, and copyProgressToClipboard
 * puts that text on the clipboard. tryRestoreProgress reads the clipboard text line by line and
 * writes each line that starts with a known key back to PlayerPrefs under that key.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;


public class ProgressTransfer
{
    /// <summary>
    /// Restore matches lines with StartsWith, so no key here may be a prefix of another key, or one
    /// line would be written under both.
    /// </summary>
    private string[] _progressKeys = new[]{ "AI_KEY",
    "FV_KEY",
    "PROGRESS_KEY"};

    public ProgressTransfer()
    {
    }

    public string getProgress()
    {
        StringBuilder result = new StringBuilder(4096);

        for (int i = 0; i < _progressKeys.Length; i++)
        {
            addRecord(result, _progressKeys[i]);
        }

        return result.ToString();
    }

    public void copyProgressToClipboard()
    {
        string progress = getProgress();
        UniClipboard.SetText(progress);
    }

    public void tryRestoreProgress()
    {
        string progress = UniClipboard.GetText();

        // An empty or missing clipboard returns early and leaves every PlayerPrefs value
        // untouched.
        if (string.IsNullOrEmpty(progress))
        {
            return;
        }

        using (var reader = new StringReader(progress))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                for (int i = 0; i < _progressKeys.Length; i++)
                {
                    string key = _progressKeys[i];
                    // Lines without a known key are ignored. If a key appears on several lines,
                    // each line is written, so the last one wins.
                    if (line.StartsWith(key))
                    {
                        writeProgressRecord(line, key);
                    }
                }
            }
        }
    }

    private void writeProgressRecord(string line, string ppKey)
    {
        // Skips the key and the two-character ": " separator that addRecord writes. For example,
        // "FV_KEY: abc" gives startIndex 6 + 2 = 8 and the value "abc". A line holding only the
        // key stores an empty string.
        int startIndex = ppKey.Length + 2;
        string value = startIndex >= line.Length ? string.Empty : line.Substring(startIndex);
        PlayerPrefs.SetString(ppKey, value);
    }

    private static void addRecord(StringBuilder sb, string ppKey)
    {
        // A missing pref is exported as an empty value, so restoring it stores an empty string.
        sb.Append(ppKey)
            .Append(": ")
            .Append(PlayerPrefs.GetString(ppKey, string.Empty))
            .AppendLine();
    }
}
