namespace RalnoRa.Utils.Printing
{
    /// <summary>
    /// What a print job does with the filled layout.
    /// </summary>
    public enum PrintingMode
    {
        Print = 0,
        Preview = 1,
        Export = 2,
    }

    /// <summary>
    /// Kind of printer a job goes to: an operating system printer, a POS (ESC/POS) printer or a
    /// label printer.
    /// </summary>
    public enum PrintingType
    {
        OSPrinter = 0,
        PosPrinter = 1,
        LabelPrinter = 2,
    }

    /// <summary>
    /// File formats a layout can be exported to.
    /// </summary>
    public enum ExportFormats
    {
        PDF = 0,
        XLSX = 1,
        CSV = 2,
        HTML = 3,
        TXT = 4,
    }
}
