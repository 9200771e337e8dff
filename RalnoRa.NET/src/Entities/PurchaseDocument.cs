namespace RalnoRa.Entities
{
    /// <summary>
    /// A purchase document (supplier invoice, goods received, order to a supplier); its
    /// header and lines are those of every item transaction document.
    /// </summary>
    public class PurchaseDocument : ItemTransactionDocument
    {
    }
}
