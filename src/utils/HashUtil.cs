using System.Security.Cryptography;
using System.Text;

public static class HashUtil
{
    /// <summary>
    ///     The MD5 of the text's UTF-8 bytes, as 32 lower-case hex digits.
    /// </summary>
    public static string md5HexDigest(string text)
    {
        var hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
        var hex = new StringBuilder(hash.Length * 2);
        foreach (var b in hash)
        {
            hex.Append(b.ToString("x2"));
        }

        return hex.ToString();
    }
}
