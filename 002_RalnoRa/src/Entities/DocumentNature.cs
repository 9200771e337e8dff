namespace RalnoRa.Entities
{
    using System.Collections.Generic;
    using System.Linq;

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

        public string KeyId { get; set; }
        public string ATKeyId { get; set; }
        public string ClassDoc { get; set; }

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
