namespace RalnoRa.Entities.TaxFree
{
    /// <summary>
    /// What a tax-free provider fills in for its summary screen.
    /// </summary>
    public class TaxFreeSummaryData
    {
    }
}
