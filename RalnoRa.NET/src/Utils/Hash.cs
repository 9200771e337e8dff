using System;
using System.Security.Cryptography;
using System.Text;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Text digests as lowercase hexadecimal strings.
    /// </summary>
    public static class Hash
    {
        public enum HashType
        {
            Plain,
            MD5,
            MD5UTF8,
            SHA1,
            SHA256
        }

        /// <summary>
        /// Plain returns the text itself. MD5UTF8 always hashes the UTF-8 bytes; the other kinds use
        /// the given encoding, or the system default when it is null.
        /// </summary>
        public static string GetHash(this string text, HashType hashType, Encoding encoding = null)
        {
            if (hashType == HashType.Plain)
                return text;
            if (hashType == HashType.MD5UTF8)
                encoding = Encoding.UTF8;
            byte[] bytes = (encoding ?? Encoding.Default).GetBytes(text ?? "");
            HashAlgorithm algorithm;
            switch (hashType)
            {
                case HashType.MD5:
                case HashType.MD5UTF8:
                    algorithm = System.Security.Cryptography.MD5.Create();
                    break;
                case HashType.SHA1:
                    algorithm = System.Security.Cryptography.SHA1.Create();
                    break;
                default:
                    algorithm = System.Security.Cryptography.SHA256.Create();
                    break;
            }
            using (algorithm)
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in algorithm.ComputeHash(bytes))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// A hash of the given values (a null counts as 0) that changes when any of them does; an
        /// entity keeps the one it was built with, and HasChanges compares it with the current one.
        /// </summary>
        public static int OfValues(params object[] values)
        {
            unchecked
            {
                int hash = 17;
                foreach (object value in values)
                    hash = hash * 31 + (value == null ? 0 : value.GetHashCode());
                return hash;
            }
        }
    }
}
