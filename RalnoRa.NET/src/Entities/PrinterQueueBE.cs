namespace RalnoRa.Entities
{
    /// <summary>
    /// A text waiting in the database print queue (table PrinterQueue) for the printer of
    /// PrinterOrderId.
    /// </summary>
    public class PrinterQueueBE
    {
        public int Id { get; set; }
        public int PrinterOrderId { get; set; }
        public string PrintText { get; set; }
    }
}
