namespace RalnoRa.Entities
{
    /// <summary>
    /// A print order (table PrinterOrder): the printer it goes to. The printers name their queue
    /// file after its Id and mark it done with the PrinterId.
    /// </summary>
    public class PrinterOrderBE
    {
        public int Id { get; set; }
        public int PrinterId { get; set; }
    }
}
