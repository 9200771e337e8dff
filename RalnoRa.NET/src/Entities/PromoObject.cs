namespace RalnoRa.Entities
{
    using RalnoRa.Utils;

    /// <summary>
    /// What a campaign discounts (table PromoObject): an item or a family (Type) by its id, the
    /// discount percentage, and the quantity from which it applies; with AfterQuantity only the
    /// units beyond that quantity get it.
    /// </summary>
    public class PromoObject
    {
        public string Id { get; set; }
        public PromoType Type { get; set; }
        public decimal Percentage { get; set; }
        public decimal Quantity { get; set; }
        public bool AfterQuantity { get; set; }
    }
}
