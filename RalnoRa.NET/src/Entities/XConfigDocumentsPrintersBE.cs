namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    /// <summary>
    /// A printer a terminal uses for a function (table XConfigDocumentsPrinters): the report it
    /// prints, the function's parameter (e.g. the document type), and how it is reached.
    /// </summary>
    public class XConfigDocumentsPrintersBE
    {
        public int Id { get; set; }
        public string FunctionName { get; set; }
        public string FunctionParameter { get; set; }
        public int PrinterId { get; set; }
        public int TerminalId { get; set; }
        public string Report { get; set; }
        public string Driver { get; set; }
        public int DriverId { get; set; }
        public string Port { get; set; }
    }
}
