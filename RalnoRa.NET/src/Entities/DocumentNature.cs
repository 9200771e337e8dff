namespace RalnoRa.Entities
{
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Utils;

    /// <summary>
    /// A document nature of the Portuguese SAF-T: its code (the document type's InvoiceType, e.g.
    /// "FT"), the code the tax authority uses for it, and the class of documents it belongs to
    /// (SI sales invoices, MG movement of goods, WD working documents, PY payments).
    /// </summary>
    public class DocumentNature
    {
        private static readonly string[] SalesInvoices = { "FT", "FS", "FR", "ND", "NC" };
        private static readonly string[] MovementOfGoods = { "GR", "GT", "GA", "GC", "GD" };
        private static readonly string[] WorkingDocuments = { "CM", "CC", "FC", "FO", "NE", "OU", "OR", "PF", "RP", "RE", "CS", "LD", "RA" };
        private static readonly string[] Payments = { "RC", "RG" };
        // Documents meant to become others (orders, quotes, pro-formas, table consultations,
        // conference documents, delivery and transport notes), and their supplier forms.
        private static readonly string[] SalesConversions = { "NE", "OR", "ORC", "PF", "FPF", "CM", "DC", "GR", "GT" };
        private static readonly string[] PurchaseConversions = { "NEF", "ORF", "GRF" };

        public string KeyId { get; set; }
        public string ATKeyId { get; set; }
        public string ClassDoc { get; set; }

        /// <summary>
        /// The description of the first configured document type of this nature, or the nature's
        /// code when none has it.
        /// </summary>
        public string Description
        {
            get
            {
                var type = GlobalVars.GlobalListXConfigDocumentsTypes?.FirstOrDefault(x => x.InvoiceType == KeyId);
                return type != null ? type.Description : KeyId;
            }
        }

        /// <summary>
        /// The natures whose documents wait to be converted into others (a document of them is
        /// pending while not FullyConverted), for sales or for purchases; none for other kinds.
        /// </summary>
        public static IEnumerable<string> GetAllowedConversionNatures(EDocumentType documentType)
        {
            switch (documentType)
            {
                case EDocumentType.Sales:
                    return SalesConversions.ToList();
                case EDocumentType.Purchase:
                    return PurchaseConversions.ToList();
                default:
                    return new List<string>();
            }
        }

        public static List<string> GetSalesInvoicesNatures()
        {
            return SalesInvoices.ToList();
        }

        public static List<string> GetMovementOfGoodsNatures()
        {
            return MovementOfGoods.ToList();
        }

        public static List<string> GetWorkingDocumentsNatures()
        {
            return WorkingDocuments.ToList();
        }

        /// <summary>
        /// Every nature whose documents carry an ATCUD, so whose series are communicated to the
        /// tax authority.
        /// </summary>
        public static List<DocumentNature> GetATCUDDocumentNatureList()
        {
            return SalesInvoices.Select(x => new DocumentNature { KeyId = x, ATKeyId = x, ClassDoc = "SI" })
                .Concat(MovementOfGoods.Select(x => new DocumentNature { KeyId = x, ATKeyId = x, ClassDoc = "MG" }))
                .Concat(WorkingDocuments.Select(x => new DocumentNature { KeyId = x, ATKeyId = x, ClassDoc = "WD" }))
                .Concat(Payments.Select(x => new DocumentNature { KeyId = x, ATKeyId = x, ClassDoc = "PY" }))
                .ToList();
        }
    }
}
