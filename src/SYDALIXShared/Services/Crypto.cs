using System;
using System.Security.Cryptography;
using System.Text;

namespace SYDALIXShared.Services
{
    /// <summary>
    /// Encrypts the passwords kept in SQLite with AES under the app's fixed key, as Base64 text.
    /// Decrypt gives back what Encrypt was given. Null or empty text gives empty text both ways.
    /// </summary>
    public static class Crypto
    {
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("SYDALIX-LocalCredentialStoreKey!");
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("SYDALIX-Local-IV");

        public static string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return string.Empty;
            }

            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Key, IV))
            {
                byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                byte[] cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                return Convert.ToBase64String(cipherBytes);
            }
        }

        /// <summary>
        /// Text that Encrypt did not make throws, as Base64 or AES rejects it.
        /// </summary>
        public static string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(Key, IV))
            {
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                byte[] plainBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                return Encoding.UTF8.GetString(plainBytes);
            }
        }
    }
}
