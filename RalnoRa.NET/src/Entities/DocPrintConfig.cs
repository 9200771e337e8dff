using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// How a terminal prints one document type (an entry of ListDocPrintConfig): the layout it
    /// prints with and the printer it prints to ("0" for none chosen).
    /// </summary>
    public class DocPrintConfig
    {
        public int DocId { get; set; }
        public Guid LayoutId { get; set; }
        public string Printer { get; set; }
    }
}
