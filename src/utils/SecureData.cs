using System;
using System.Security.Cryptography;
using System.Text;

namespace utils
{
    /// <summary>
    ///     The cipher of the user's stored values (the server may send gold, money and energy this
    ///     way): AES (Rijndael with 128-bit blocks) in CBC mode with PKCS7 padding, over the UTF-8
    ///     text, written as Base64. Key and IV are the first 32 and next 16 bytes of
    ///     PBKDF2-SHA1 (1000 rounds) of the built-in password with the ASCII salt.
    /// </summary>
    public static class SecureData
    {
        private const string PASSWORD = "b9f3c8e2-5a41-4d6e-9c07-3e2f1a8d6b54";
        private const int ITERATIONS = 1000;

        public static string EncryptRijndael(string text, string salt)
        {
            using (var aes = createAes(salt))
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.EncryptCbc(bytes, aes.IV));
            }
        }

        public static string DecryptRijndael(string cipherText, string salt)
        {
            using (var aes = createAes(salt))
            {
                var bytes = aes.DecryptCbc(Convert.FromBase64String(cipherText), aes.IV);
                return Encoding.UTF8.GetString(bytes);
            }
        }

        private static Aes createAes(string salt)
        {
            var keyAndIv = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(PASSWORD), Encoding.ASCII.GetBytes(salt),
                ITERATIONS, HashAlgorithmName.SHA1, 48);
            var aes = Aes.Create();
            aes.Key = keyAndIv.AsSpan(0, 32).ToArray();
            aes.IV = keyAndIv.AsSpan(32, 16).ToArray();
            return aes;
        }
    }
}
