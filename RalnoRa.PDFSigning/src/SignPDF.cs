/*
 * Signs a PDF file in place with an invisible signature on page 1 and no CRL revocation data. The
 * certificate comes either as bytes plus a password or as a loaded X509Certificate2. Both
 * overloads read the whole file into memory, sign it, then overwrite the same path.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using ceTe.DynamicPDF.PDFSigner;

namespace RalnoRa.PDFSigning
{
    public static class SignPDF
    {
        public static void Sign(string pdfPath, byte[] certificateBytes, string certificatePassword)
        {
            PDFSign objPDFSign = new PDFSign("YOUR_LICENSE_KEY");
            objPDFSign.LoadPDFDocument(System.IO.File.ReadAllBytes(pdfPath));

            // The signer builds the certificate from the raw bytes and password.
            objPDFSign.DigitalSignatureCertificate = objPDFSign.LoadCertificate(certificateBytes, certificatePassword);

            objPDFSign.IncludeCRLRevocationInfo = false;
            objPDFSign.SignaturePage = 1;

            objPDFSign.VisibleSignature = false;

            var newbytes = objPDFSign.ApplyDigitalSignature();

            // Overwrites the input file; if signing throws, this write is skipped and the file
            // stays unchanged.
            File.WriteAllBytes(pdfPath, newbytes);
        }

        public static void Sign(string pdfPath, X509Certificate2 certificate)
        {
            PDFSign objPDFSign = new PDFSign("YOUR_LICENSE_KEY");
            objPDFSign.LoadPDFDocument(System.IO.File.ReadAllBytes(pdfPath));

            // The caller's certificate is used as given.
            objPDFSign.DigitalSignatureCertificate = certificate;

            objPDFSign.IncludeCRLRevocationInfo = false;
            objPDFSign.SignaturePage = 1;

            objPDFSign.VisibleSignature = false;

            var newbytes = objPDFSign.ApplyDigitalSignature();

            File.WriteAllBytes(pdfPath, newbytes);
        }        
    }
}
