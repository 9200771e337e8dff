namespace RalnoRa.Entities
{
    /// <summary>
    /// Fiscal printer settings (Brazil).
    /// </summary>
    public class PrinterConfigBrBE
    {
    }
}
