namespace RalnoRa.Entities
{
    /// <summary>
    /// A report made available on a terminal: its layout file (ReportURI), its parameters and
    /// whether it is shown.
    /// </summary>
    public class ReportBE
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ReportURI { get; set; }
        public string Parameters { get; set; }
        public int TerminalId { get; set; }
        public bool Visible { get; set; }
    }
}
