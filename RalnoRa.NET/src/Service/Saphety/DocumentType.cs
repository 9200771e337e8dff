using RalnoRa.Entities;

namespace RalnoRa.Service.Saphety
{
    /// <summary>
    /// Values 0 to 2 match the Jallanor DocumentType. InvoiceReceipt and SimplifiedInvoice exist only
    /// here.
    /// </summary>
    public enum DocumentType
    {
        Invoice = 0,
        CreditNote = 1,
        DebitNote = 2,
        InvoiceReceipt = 3,
		SimplifiedInvoice = 4
	}
}
