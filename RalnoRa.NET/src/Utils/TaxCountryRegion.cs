namespace RalnoRa.Utils
{
    /// <summary>
    /// Tax region of a Portuguese company, as SAF-T writes it: the mainland (PT), the Azores
    /// (PT-AC) and Madeira (PT-MA). Each has its own VAT rates.
    /// </summary>
    public enum TaxCountryRegion
    {
        PT = 0,
        PTAC = 1,
        PTMA = 2,
    }
}
