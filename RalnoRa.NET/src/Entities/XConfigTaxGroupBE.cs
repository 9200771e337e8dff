namespace RalnoRa.Entities
{
    /// <summary>
    /// Which tax applies to a tax code and tax type in a region (table XConfigTaxesGroups).
    /// </summary>
    public class XConfigTaxGroupBE : ExtendableObject
    {
        public string TaxCodeKeyId { get; set; }
        public string TaxTypeKeyId { get; set; }
        public int RegionId { get; set; }
        public int TaxId { get; set; }
    }
}
