using System;

namespace RalnoRa.Service.Jallanor
{
    /// <summary>
    /// The document type as the service's URL names it: the UBL document kind (Invoice,
    /// CreditNote, DebitNote) of the XML sent.
    /// </summary>
    public static class DocumentTypeConversion
    {
        public static string GetServiceDocType(DocumentType docType)
        {
            switch (docType)
            {
                case DocumentType.Invoice:
                    return "Invoice";
                case DocumentType.CreditNote:
                    return "CreditNote";
                case DocumentType.DebitNote:
                    return "DebitNote";
                default:
                    throw new ArgumentOutOfRangeException(nameof(docType), docType, null);
            }
        }
    }
}
