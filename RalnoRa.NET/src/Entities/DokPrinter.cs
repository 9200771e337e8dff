namespace RalnoRa.Entities
{
    /// <summary>
    /// A receipt or kitchen printer of a terminal (table DokPrinters): the driver it prints
    /// through and the port or spooler name it prints to.
    /// </summary>
    public class DokPrinter
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public int TerminalId { get; set; }
        public int DriverId { get; set; }
        public string Port { get; set; }
    }
}
