namespace RalnoRa.Entities
{
    /// <summary>
    /// The totals of a document for one tax rate: the base (Total), the tax (TotalTaxes) and both
    /// together (TotalIncome).
    /// </summary>
    public class TaxValueBE
    {
        public int TaxId { get; set; }
        public decimal TaxValue { get; set; }
        public decimal Total { get; set; }
        public decimal TotalTaxes { get; set; }
        public decimal TotalIncome { get; set; }
    }
}
