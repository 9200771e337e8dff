using System;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;

namespace RalnoRa.Utils
{
    /// <summary>
    /// RSA operations with a public key given as .NET key XML (&lt;RSAKeyValue&gt;). The licence
    /// fields were encrypted with the matching private key, so reading them back is the public-key
    /// operation followed by the removal of the PKCS#1 v1.5 block type 1 padding. A key that cannot
    /// be read makes Decrypt throw and Verify return false.
    /// </summary>
    public static class RSAEncryption
    {
        /// <summary>
        /// Decrypts one Base64 field. An empty field gives an empty string; null throws.
        /// </summary>
        public static string Decrypt(string publicKey, string cipherText)
        {
            if (cipherText == null)
            {
                throw new ArgumentNullException(nameof(cipherText));
            }

            if (cipherText.Length == 0)
            {
                return "";
            }

            RSAParameters key = ReadPublicKey(publicKey);
            byte[] cipher = Convert.FromBase64String(cipherText);

            BigInteger modulus = ToBigInteger(key.Modulus);
            BigInteger value = ToBigInteger(cipher);
            if (value >= modulus)
            {
                throw new CryptographicException("Cipher text is larger than the key modulus.");
            }

            byte[] block = ToBytes(BigInteger.ModPow(value, ToBigInteger(key.Exponent), modulus), key.Modulus.Length);

            // 00 01 FF..FF 00 data, with at least eight FF bytes.
            if (block[0] != 0x00 || block[1] != 0x01)
            {
                throw new CryptographicException("Bad padding.");
            }

            int separator = 2;
            while (separator < block.Length && block[separator] == 0xFF)
            {
                separator++;
            }

            if (separator >= block.Length || block[separator] != 0x00 || separator - 2 < 8)
            {
                throw new CryptographicException("Bad padding.");
            }

            return Encoding.UTF8.GetString(block, separator + 1, block.Length - separator - 1);
        }

        /// <summary>
        /// Checks a Base64 PKCS#1 v1.5 signature made over the UTF-8 bytes of data with SHA-256.
        /// Any signature or key that cannot be read gives false.
        /// </summary>
        public static bool Verify(string data, string signature, string publicKey)
        {
            if (data == null || string.IsNullOrEmpty(signature))
            {
                return false;
            }

            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.PersistKeyInCsp = false;
                    rsa.ImportParameters(ReadPublicKey(publicKey));
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(data), "SHA256", Convert.FromBase64String(signature));
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        private static RSAParameters ReadPublicKey(string publicKey)
        {
            if (string.IsNullOrWhiteSpace(publicKey))
            {
                throw new CryptographicException("No public key.");
            }

            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.PersistKeyInCsp = false;
                try
                {
                    rsa.FromXmlString(publicKey);
                }
                catch (Exception ex) when (!(ex is CryptographicException))
                {
                    throw new CryptographicException("The public key cannot be read.", ex);
                }
                return rsa.ExportParameters(false);
            }
        }

        /// <summary>
        /// Big-endian unsigned bytes to a positive BigInteger.
        /// </summary>
        private static BigInteger ToBigInteger(byte[] bigEndian)
        {
            byte[] littleEndian = new byte[bigEndian.Length + 1];
            for (int i = 0; i < bigEndian.Length; i++)
            {
                littleEndian[i] = bigEndian[bigEndian.Length - 1 - i];
            }
            return new BigInteger(littleEndian);
        }

        /// <summary>
        /// A positive BigInteger to big-endian bytes, left-padded with zeros to length.
        /// </summary>
        private static byte[] ToBytes(BigInteger value, int length)
        {
            byte[] littleEndian = value.ToByteArray();
            byte[] result = new byte[length];
            int count = Math.Min(littleEndian.Length, length);
            for (int i = 0; i < count; i++)
            {
                result[length - 1 - i] = littleEndian[i];
            }
            return result;
        }
    }
}
