namespace RalnoRa.Entities
{
    /// <summary>
    /// A document entered by hand on a current account, kept in documentsheaders like the other
    /// documents.
    /// </summary>
    public class ManualCheckingAccount : ItemTransactionDocument
    {
    }
}
