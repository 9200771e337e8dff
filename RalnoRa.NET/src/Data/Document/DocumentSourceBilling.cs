namespace RalnoRa.Data.Document
{
    /// <summary>
    /// The billing source of a document series, as stored (a number) in
    /// XConfigDocumentsSeries.SourceBilling. The column defaults to 0, the documents produced by
    /// the program itself (SAF-T "P"). 1 marks series integrated from another program (SAF-T "I"),
    /// 2 and 3 series keyed in by hand (SAF-T "M"), and 4 series kept out of the SAF-T export and
    /// of the counter and ATCUD checks. Each number has several names, one per code vintage that
    /// reads the column.
    /// </summary>
    public enum DocumentSourceBilling
    {
        IntegratedDocuments = 1,
        Advanced = 1,

        ManuallyInvoicedDocuments = 2,
        InvoiceExpress = 2,

        Both = 3,
        Unknown = 3,

        AccountingExportData = 4,
        SoftIluminacao = 4,
        Aima = 4,
        WorkOrder = 4,
        Global = 4
    }
}
