/*
 * Exercises the licence code with RSA keys made in memory. PrivateEncrypt applies a key's private
 * exponent to build the blocks that RSAEncryption.Decrypt reads back. Verify is given SHA-256
 * signatures from SignData. A licence file built by LicenceJson is written to a temporary folder
 * for XDLicence.Load to read. XDLicence and Constant hold static state, so the file test swaps
 * Constant.PathLicense and LicFile and reloads once they are restored. The last test drives
 * MyXD.VerifyDateWork with dates some days back.
 */
using System;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using RalnoRa.License;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// The key pairs here are made in memory for one test and dropped with it; none of them can
    /// verify a licence of the program, whose public key is not in the code.
    /// </summary>
    public class LicenceTests
    {
        [Fact]
        public void DecryptReadsWhatThePrivateKeyEncrypted()
        {
            using (var rsa = new RSACryptoServiceProvider(1024) { PersistKeyInCsp = false })
            {
                string publicKey = rsa.ToXmlString(false);
                // The text holds a character that takes two bytes in UTF-8, so the round trip
                // passes only if the decrypted bytes are read back as UTF-8. An empty input gives
                // an empty string.
                Assert.Equal("Café 351.1234", RSAEncryption.Decrypt(publicKey, PrivateEncrypt(rsa, "Café 351.1234")));
                Assert.Equal("", RSAEncryption.Decrypt(publicKey, ""));

                // Another key gives a block without the padding, which is refused.
                using (var other = new RSACryptoServiceProvider(1024) { PersistKeyInCsp = false })
                {
                    Assert.ThrowsAny<CryptographicException>(() => RSAEncryption.Decrypt(other.ToXmlString(false), PrivateEncrypt(rsa, "x")));
                }
            }
        }

        [Fact]
        public void VerifyAcceptsOnlyTheSignedDataAndKey()
        {
            using (var rsa = new RSACryptoServiceProvider(1024) { PersistKeyInCsp = false })
            {
                // SignData hashes the UTF-8 bytes with SHA-256 and signs them with PKCS#1 v1.5.
                // Verify must accept that signature under the matching public key and reject it on
                // data differing in one word. Given text that is not Base64, it returns false
                // rather than throwing.
                string signature = Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes("351.1234True"), "SHA256"));
                Assert.True(RSAEncryption.Verify("351.1234True", signature, rsa.ToXmlString(false)));
                Assert.False(RSAEncryption.Verify("351.1234False", signature, rsa.ToXmlString(false)));
                Assert.False(RSAEncryption.Verify("351.1234True", "not base64!", rsa.ToXmlString(false)));
            }
        }

        [Fact]
        public void ThePlaceholderKeyDecryptsAndVerifiesNothing()
        {
            using (var rsa = new RSACryptoServiceProvider(1024) { PersistKeyInCsp = false })
            {
                string signature = Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes("a"), "SHA256"));
                // Nothing made with this test's key is accepted by the program's key: Verify
                // returns false and Decrypt throws.
                Assert.False(RSAEncryption.Verify("a", signature, Constant.MyXDPublicKey));
                Assert.ThrowsAny<CryptographicException>(() => RSAEncryption.Decrypt(Constant.MyXDPublicKey, PrivateEncrypt(rsa, "a")));
            }
        }

        [Fact]
        public void ALicenceWhoseSignatureFailsIsReadButGrantsNothing()
        {
            // A fresh folder per run keeps this licence file apart from any other test and from
            // the program's usual licence location.
            string dir = Path.Combine(Path.GetTempPath(), "lic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Saved so the finally block can point the program back at its usual licence path and
            // file name.
            string savedPath = Constant.PathLicense, savedFile = Constant.LicFile;
            using (var rsa = new RSACryptoServiceProvider(1024) { PersistKeyInCsp = false })
            {
                try
                {
                    // The file is made with a key of the test's own: the program's key reads none of
                    // its fields, and its signature is made by no key at all.
                    Constant.PathLicense = dir + Path.DirectorySeparatorChar;
                    Constant.LicFile = "xd.lic";
                    // Every field except the phone, email and signature goes through
                    // PrivateEncrypt with this test's key.
                    File.WriteAllText(Path.Combine(dir, "xd.lic"), LicenceJson(rsa, "12;84;1001", Convert.ToBase64String(new byte[128])));

                    LicenceData data = XDLicence.Load();

                    // Load may return nothing or return data flagged invalid; either counts as a
                    // refusal.
                    Assert.True(data == null || !data.ValidLicense);

                    // What the file claims is not granted.
                    Assert.False(XDLicence.ValidLicense);
                    // Every value of LicenseModules is checked, so the check follows the enum as
                    // it stands.
                    foreach (LicenseModules module in Enum.GetValues(typeof(LicenseModules)))
                    {
                        Assert.False(XDLicence.IsModuleActive(module));
                    }
                    Assert.Equal(0, XDLicence.MaxTerminalNumber);
                    Assert.Equal(XDProg.NoneValid, XDLicence.XDProgram);
                    Assert.Equal("", XDLicence.ModulesString);
                    Assert.True(XDLicence.IsActiveProtectionExpired);
                    Assert.Equal(DateTime.MinValue, XDLicence.DateWork);

                    // A missing file reads as no licence.
                    File.Delete(Path.Combine(dir, "xd.lic"));
                    // Both Load and LicenceProvider.Get give null once the file no longer exists.
                    Assert.Null(XDLicence.Load());
                    Assert.Null(new LicenceProvider().Get(Path.Combine(dir, "xd.lic")));
                    Assert.False(XDLicence.IsModuleActive(LicenseModules.StockManagement));
                }
                finally
                {
                    Constant.PathLicense = savedPath;
                    Constant.LicFile = savedFile;
                    // Reloading after the paths are restored rebuilds XDLicence's static state
                    // from the usual location, so later tests do not see this test's licence.
                    XDLicence.Load();
                    Directory.Delete(dir, true);
                }
            }
        }

        /// <summary>
        /// Builds the JSON of a licence file. Each field except ClientPhoneNumber, ClientEmail and
        /// Signature is encrypted with the given key's private exponent, and the signature is
        /// stored exactly as given.
        /// </summary>
        private static string LicenceJson(RSACryptoServiceProvider rsa, string modules, string signature)
        {
            Func<string, string> e = s => PrivateEncrypt(rsa, s);
            var lic = new JsonLicense
            {
                Number = e("351.1234"), CreationDate = e("2024-01-01 00:00:00"), Product = e("2"),
                XDDateWork = e("9999-12-31 00:00:00"), XDActiveProtectionDate = e("9999-12-31 00:00:00"),
                XDActiveProtectionType = e("1"), MaxTerminalNumber = e("5"), MaxTableNumber = e("50"),
                ClientComercialName = e("Loja"), ClientFiscalName = e("Loja Lda"), ClientAddress = e("Rua 1"),
                ClientPostalCode = e("1000-001"), ClientCity = e("Lisboa"), ClientState = e("Lisboa"),
                ClientCountryCode = e("351"), ClientVat = e("500000000"), ClientPhoneNumber = "", ClientEmail = "",
                Modules = e(modules), IsDemo = e("False"), AgentKeyId = e("1"), AgentName = e("P"),
                SubAgentKeyId = e(""), SubAgentName = e(""), Signature = signature
            };
            return JsonConvert.SerializeObject(lic);
        }

        /// <summary>
        /// The private-key operation on a PKCS#1 v1.5 type 1 block, as the licence fields are made.
        /// </summary>
        private static string PrivateEncrypt(RSACryptoServiceProvider rsa, string text)
        {
            // An empty field stays empty, which matches Decrypt returning an empty string for
            // empty input.
            if (text.Length == 0)
            {
                return "";
            }
            RSAParameters p = rsa.ExportParameters(true);
            byte[] data = Encoding.UTF8.GetBytes(text);
            // The block is as long as the modulus (128 bytes for a 1024-bit key). Byte 0 is zero,
            // byte 1 holds 0x01, then come 0xFF filler, one zero separator, and the data at the
            // end. For "x" the filler fills indexes 2 to 125, index 126 stays zero and index 127
            // holds the byte.
            byte[] block = new byte[p.Modulus.Length];
            block[1] = 0x01;
            for (int i = 2; i < block.Length - data.Length - 1; i++)
            {
                block[i] = 0xFF;
            }
            Array.Copy(data, 0, block, block.Length - data.Length, data.Length);
            // Raises the block to the private exponent modulo the modulus. Unsigned turns the
            // big-endian RSAParameters bytes into non-negative BigIntegers.
            BigInteger c = BigInteger.ModPow(Unsigned(block), Unsigned(p.D), Unsigned(p.Modulus));
            // ToByteArray is little-endian and may add a trailing zero sign byte. Copying at most
            // modulus-length bytes in reverse drops that byte and left-pads the result with zeros
            // to the modulus length.
            byte[] le = c.ToByteArray();
            byte[] be = new byte[p.Modulus.Length];
            for (int i = 0; i < Math.Min(le.Length, be.Length); i++)
            {
                be[be.Length - 1 - i] = le[i];
            }
            return Convert.ToBase64String(be);
        }

        private static BigInteger Unsigned(byte[] bigEndian)
        {
            // The extra zero byte at the top of the little-endian array keeps the value positive
            // even when the first big-endian byte has its high bit set, as a full-length modulus
            // does.
            byte[] le = new byte[bigEndian.Length + 1];
            for (int i = 0; i < bigEndian.Length; i++)
            {
                le[i] = bigEndian[bigEndian.Length - 1 - i];
            }
            return new BigInteger(le);
        }

        [Fact]
        public void WorkingOfflinePastTheLimitIsRefusedAndAWarningComesFirst()
        {
            // No licence here, so the date given is the last online check; the clock falls back to
            // this machine's (NtpServers is 127.0.0.1 in App.config).
            Assert.Throws<RalnoRa.Exceptions.DateWorkErrorException>(() => MyXD.VerifyDateWork(DateTime.UtcNow.AddDays(-21)));
            // Eleven days back passes, thirteen raises the warning and twenty-one the error. So
            // the warning starts after 11 days and by 13, and the error starts after 13 and by 21.
            Assert.Throws<RalnoRa.Exceptions.DateWorkWarningException>(() => MyXD.VerifyDateWork(DateTime.UtcNow.AddDays(-13)));
            MyXD.VerifyDateWork(DateTime.UtcNow.AddDays(-11));
        }
    }
}
