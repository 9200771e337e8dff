using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Symmetric encryption of short texts with a text key (AES, key and IV derived from the key
    /// text), giving base64.
    /// </summary>
    public static class SimpleCrypt
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("RalnoRa.SimpleCrypt");

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(key ?? "", Salt, 1000))
            {
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
            }
            return aes;
        }

        public static string Encrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            using (Aes aes = CreateAes(key))
            using (ICryptoTransform enc = aes.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>Throws CryptographicException or FormatException when the text was not made with this key.</summary>
        public static string Decrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            using (Aes aes = CreateAes(key))
            using (ICryptoTransform dec = aes.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
