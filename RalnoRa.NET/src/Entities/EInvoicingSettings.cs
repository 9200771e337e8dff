namespace RalnoRa.Entities
{
    /// <summary>
    /// Settings of electronic invoicing.
    /// </summary>
    public class EInvoicingSettings
    {
    }
}
