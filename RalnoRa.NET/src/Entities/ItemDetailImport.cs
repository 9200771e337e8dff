namespace RalnoRa.Entities
{
    /// <summary>
    /// A line of an imported or generated document: the item's key, its description, the quantity
    /// and the net unit price.
    /// </summary>
    public class ItemDetailImport
    {
        public string KeyId { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        public decimal NetPrice { get; set; }
    }
}
