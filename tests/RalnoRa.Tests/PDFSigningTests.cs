/*
 * Signs two-page PDFs made with PdfSharp through SignPDF, using self-signed certificates built
 * with BouncyCastle. The result is checked with the external pdfsig tool and by counting page
 * annotations. Each test instance gets its own temporary folder, created in the constructor and
 * deleted with its contents by Dispose. The wrong-password test checks that the file bytes stay
 * the same when signing fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using PdfSharp.Pdf;
using RalnoRa.PDFSigning;
using Xunit;

namespace RalnoRa.Tests
{
    public class PDFSigningTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "pdfsign-" + Guid.NewGuid().ToString("N"));

        public PDFSigningTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        private string MakePdf()
        {
            var path = Path.Combine(_dir, Guid.NewGuid().ToString("N") + ".pdf");
            using (var doc = new PdfDocument())
            {
                doc.AddPage();
                doc.AddPage();
                doc.Save(path);
            }
            return path;
        }

        /// <summary>
        /// A self-signed RSA certificate with its key, as PFX bytes; aes protects them with PBES2/AES-256 as
        /// OpenSSL 3 does by default, which Mono cannot read by itself.
        /// </summary>
        private static byte[] MakePfx(string commonName, string password, bool aes = false)
        {
            var random = new SecureRandom();
            var keys = new RsaKeyPairGenerator();
            keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(random, 2048));
            var pair = keys.GenerateKeyPair();
            // Issuer and subject are the same name, so the certificate is self-signed; pdfsig
            // reports this name as the signer's common name.
            var name = new X509Name("CN=" + commonName);
            var gen = new X509V3CertificateGenerator();
            gen.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            gen.SetIssuerDN(name);
            gen.SetSubjectDN(name);
            // Valid from a day earlier so the certificate is already in force when the test signs,
            // and for a year after.
            gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gen.SetNotAfter(DateTime.UtcNow.AddYears(1));
            gen.SetPublicKey(pair.Public);
            var cert = gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", pair.Private, random));
            var builder = new Pkcs12StoreBuilder();
            if (aes)
            {
                // Both the key and the certificate bags use AES-256-CBC with HMAC-SHA256. Without
                // aes the builder's defaults apply.
                builder.SetKeyAlgorithm(NistObjectIdentifiers.IdAes256Cbc, PkcsObjectIdentifiers.IdHmacWithSha256);
                builder.SetCertAlgorithm(NistObjectIdentifiers.IdAes256Cbc, PkcsObjectIdentifiers.IdHmacWithSha256);
            }
            var store = builder.Build();
            // The key entry is stored with its certificate as the chain, so the PFX holds both.
            store.SetKeyEntry("key", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(cert) });
            using (var ms = new MemoryStream())
            {
                store.Save(ms, password.ToCharArray(), random);
                return ms.ToArray();
            }
        }

        private static string PdfSig(string path)
        {
            // The path is quoted so a folder name with spaces stays one argument, and pdfsig must
            // be found on the PATH.
            var psi = new ProcessStartInfo("pdfsig", "\"" + path + "\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            using (var p = Process.Start(psi))
            {
                // Standard output and standard error are joined, so the assertions find the report
                // wherever pdfsig writes it.
                var output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        private static void AssertValidSignatureBy(string path, string commonName)
        {
            var report = PdfSig(path);
            Assert.Contains("Signature Validation: Signature is Valid.", report);
            Assert.Contains("Signer Certificate Common Name: " + commonName, report);
            Assert.Contains("Total document signed", report);
            // The invisible widget sits on page 1, the page SignPDF asks for.
            using (var doc = PdfSharp.Pdf.IO.PdfReader.Open(path, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
            {
                Assert.Equal(1, doc.Pages[0].Annotations.Count);
                Assert.Equal(0, doc.Pages[1].Annotations.Count);
            }
        }

        [Fact]
        public void Sign_WithPfxBytesAndPassword_AddsValidSignature()
        {
            var pdf = MakePdf();
            SignPDF.Sign(pdf, MakePfx("Test Signer One", "secret", aes: true), "secret");
            AssertValidSignatureBy(pdf, "Test Signer One");
        }

        [Fact]
        public void Sign_WithLoadedCertificate_AddsValidSignature()
        {
            var pdf = MakePdf();
            // The certificate is loaded with its key marked Exportable and passed to the overload
            // that takes an X509Certificate2 instead of PFX bytes and a password.
            var cert = new X509Certificate2(MakePfx("Test Signer Two", "pw"), "pw", X509KeyStorageFlags.Exportable);
            SignPDF.Sign(pdf, cert);
            AssertValidSignatureBy(pdf, "Test Signer Two");
        }

        [Fact]
        public void Sign_WithWrongPassword_ThrowsAndLeavesFileUnchanged()
        {
            var pdf = MakePdf();
            var before = File.ReadAllBytes(pdf);
            // The wrong password must raise a CryptographicException, and the byte comparison
            // shows the PDF was left as it was.
            Assert.ThrowsAny<CryptographicException>(() => SignPDF.Sign(pdf, MakePfx("Test Signer", "right", aes: true), "wrong"));
            Assert.Equal(before, File.ReadAllBytes(pdf));
        }
    }
}
