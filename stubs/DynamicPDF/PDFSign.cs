// Stand-in for ceTe DynamicPDF's PDF signer (ceTe.DynamicPDF.PDFSigner.PDFSign), which no package registry here
// serves. It has only the members RalnoRa.PDFSigning/src/SignPDF.cs calls. The document is signed by PDFsharp
// (it saves the document again with a signature field) and the PKCS#7 detached signature over the ByteRange is made by
// BouncyCastle, so it runs under Mono without the platform's CMS support.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Collections;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Signatures;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;

namespace ceTe.DynamicPDF.PDFSigner
{
    public class PDFSign
    {
        private readonly string _licenseKey;
        private byte[] _document;

        public PDFSign(string licenseKey)
        {
            // The real product takes its licence key here; the stand-in needs none and only keeps it.
            _licenseKey = licenseKey;
        }

        public X509Certificate2 DigitalSignatureCertificate { get; set; }

        public bool IncludeCRLRevocationInfo { get; set; }

        /// <summary>1-based number of the page that holds the signature field.</summary>
        public int SignaturePage { get; set; } = 1;

        public bool VisibleSignature { get; set; }

        public void LoadPDFDocument(byte[] pdf)
        {
            _document = pdf ?? throw new ArgumentNullException(nameof(pdf));
        }

        /// <summary>Loads a PFX; a wrong password throws the platform's CryptographicException.</summary>
        public X509Certificate2 LoadCertificate(byte[] pfx, string password)
        {
            try
            {
                return new X509Certificate2(pfx, password, X509KeyStorageFlags.Exportable);
            }
            catch (CryptographicException)
            {
                // Mono cannot read PFX files protected with PBES2/AES (OpenSSL 3's default); BouncyCastle reads them
                // and writes them again with the older algorithms Mono reads. A wrong password still fails here.
                var store = new Pkcs12StoreBuilder().Build();
                try
                {
                    store.Load(new MemoryStream(pfx), (password ?? "").ToCharArray());
                }
                catch (Exception)
                {
                    store = null;
                }
                if (store == null)
                    throw;
                using (var legacy = new MemoryStream())
                {
                    var copy = new Pkcs12StoreBuilder().Build();
                    foreach (var alias in store.Aliases)
                    {
                        if (store.IsKeyEntry(alias))
                            copy.SetKeyEntry(alias, store.GetKey(alias), store.GetCertificateChain(alias));
                    }
                    copy.Save(legacy, (password ?? "").ToCharArray(), new SecureRandom());
                    return new X509Certificate2(legacy.ToArray(), password, X509KeyStorageFlags.Exportable);
                }
            }
        }

        /// <summary>Returns the whole signed file.</summary>
        public byte[] ApplyDigitalSignature()
        {
            if (_document == null)
                throw new InvalidOperationException("No PDF document loaded.");
            if (DigitalSignatureCertificate == null)
                throw new InvalidOperationException("No signature certificate set.");
            if (IncludeCRLRevocationInfo)
                throw new NotSupportedException("Embedding CRL revocation data is not supported.");
            if (VisibleSignature)
                throw new NotSupportedException("Only invisible signatures are supported.");

            var signer = new BouncyCastleSigner(DigitalSignatureCertificate);
            using (var input = new MemoryStream(_document))
            using (var document = PdfReader.Open(input, PdfDocumentOpenMode.Modify))
            {
                if (SignaturePage < 1 || SignaturePage > document.PageCount)
                    throw new ArgumentOutOfRangeException(nameof(SignaturePage), SignaturePage,
                        "The document has " + document.PageCount + " page(s).");

                var options = new DigitalSignatureOptions
                {
                    PageIndex = SignaturePage - 1,
                    // An empty rectangle makes the signature widget invisible.
                    Rectangle = new XRect(0, 0, 0, 0),
                    AppearanceHandler = new NoAppearance()
                };
                DigitalSignatureHandler.ForDocument(document, signer, options);

                using (var output = new MemoryStream())
                {
                    document.Save(output, false);
                    return output.ToArray();
                }
            }
        }

        private class NoAppearance : PdfSharp.Pdf.Annotations.IAnnotationAppearanceHandler
        {
            public void DrawAppearance(XGraphics gfx, XRect rect)
            {
            }
        }

        /// <summary>PKCS#7 (CMS) detached signature, SHA-256 with the certificate's RSA key.</summary>
        private class BouncyCastleSigner : IDigitalSigner
        {
            private readonly BcCertificate _certificate;
            private readonly AsymmetricKeyParameter _privateKey;

            public BouncyCastleSigner(X509Certificate2 certificate)
            {
                if (!certificate.HasPrivateKey)
                    throw new CryptographicException("The certificate has no private key.");
                _certificate = DotNetUtilities.FromX509Certificate(certificate);
                var rsa = certificate.PrivateKey as RSA;
                if (rsa == null)
                    throw new CryptographicException("Only RSA certificates are supported.");
                _privateKey = DotNetUtilities.GetRsaKeyPair(rsa.ExportParameters(true)).Private;
                CertificateName = certificate.GetNameInfo(X509NameType.SimpleName, false);
            }

            public string CertificateName { get; }

            public Task<int> GetSignatureSizeAsync()
            {
                // The placeholder must hold the real signature: sign nothing once and leave room to spare.
                return Task.FromResult(Sign(new byte[0]).Length + 256);
            }

            public Task<byte[]> GetSignatureAsync(Stream stream)
            {
                // PDFsharp hands over its ranged stream positioned at the end, and Stream.CopyTo asks CanSeek,
                // which that stream refuses, so it is rewound and read by hand.
                stream.Position = 0;
                var content = new byte[stream.Length];
                var offset = 0;
                int read;
                while (offset < content.Length && (read = stream.Read(content, offset, content.Length - offset)) > 0)
                    offset += read;
                return Task.FromResult(Sign(content));
            }

            private byte[] Sign(byte[] content)
            {
                var generator = new CmsSignedDataGenerator();
                generator.AddSigner(_privateKey, _certificate, CmsSignedGenerator.DigestSha256);
                generator.AddCertificates(CollectionUtilities.CreateStore(new List<BcCertificate> { _certificate }));
                var signed = generator.Generate(new CmsProcessableByteArray(content), false);
                return signed.GetEncoded();
            }
        }
    }
}
