namespace RalnoRa.Entities
{
    /// <summary>
    /// A document handed to an IDocumentPrinter, known by its series and its number in that series.
    /// </summary>
    public class Document
    {
        public int SerieId { get; set; }
        public int DocNumber { get; set; }
    }
}
