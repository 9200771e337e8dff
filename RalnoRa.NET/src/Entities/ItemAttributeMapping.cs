namespace RalnoRa.Entities
{
    /// <summary>
    /// One attribute value an item is sold with (table ItemAttributeMapping), in the item's order
    /// of attributes and values; StockControl and AskPrice are the item's own choice for the
    /// attribute.
    /// </summary>
    public class ItemAttributeMapping
    {
        public string ItemKeyId { get; set; }
        public int AttributeId { get; set; }
        public int AttributeValueId { get; set; }
        public int AttributeOrder { get; set; }
        public int ValueOrder { get; set; }
        public bool StockControl { get; set; }
        public bool AskPrice { get; set; }
    }
}
