using System.Text;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    public static partial class Constant
    {
        /// <summary>
        /// The fiscal block printed on a signed document ([$FISCAL_DATA] in print layouts): the
        /// characters 1, 11, 21 and 31 of the document's signature, the program's certification
        /// (the series' number, else SoftwareCertificateNumber) and the ATCUD code when the document
        /// has one. Empty for a document without signature.
        /// </summary>
        public static string GetFiscalData(XConfigDocumentsSeriesBE serie, DocumentHeaderBE document)
        {
            if (document == null || string.IsNullOrEmpty(document.SignatureHashPT))
                return "";
            StringBuilder hashChars = new StringBuilder();
            foreach (int position in new[] { 0, 10, 20, 30 })
            {
                if (position < document.SignatureHashPT.Length)
                    hashChars.Append(document.SignatureHashPT[position]);
            }
            int certification = serie != null && serie.CertificationNumber > 0 ? serie.CertificationNumber : SoftwareCertificateNumber;
            string fiscalData = hashChars + "-Processado por programa certificado n.º " + certification + "/AT";
            if (!string.IsNullOrEmpty(document.ATCUD))
                fiscalData += "\nATCUD:" + document.ATCUD;
            return fiscalData;
        }
    }
}
