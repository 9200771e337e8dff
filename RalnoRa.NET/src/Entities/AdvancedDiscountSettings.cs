namespace RalnoRa.Entities
{
    using System;

    /// <summary>
    /// One discount a discount template decided to give on a document: the line it applies to
    /// (none for the whole document), the advanced discount it comes from and its amount, as a
    /// percentage, a value or a quantity offered.
    /// </summary>
    public class AdvancedDiscountSettings
    {
        public Guid LineGuid { get; set; }
        public Guid AdvancedDiscountId { get; set; }
        public decimal DiscountPercentage { get; set; }
        public decimal DiscountValue { get; set; }
        public decimal OfferedQuantity { get; set; }
    }
}
