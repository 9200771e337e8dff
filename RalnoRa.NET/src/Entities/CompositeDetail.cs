/*
 * Maps one row that links a composite item (ItemKeyId) to a component (ComponentKeyId), with its
 * position, quantity, quantity type and allowed range; Component can carry the component's item
 * beside its key.
 */
namespace RalnoRa.Entities
{
    /// <summary>
    /// A component of a composite item (table CompositeDetail).
    /// </summary>
    public class CompositeDetail
    {
        public int Id { get; set; }
        public string ItemKeyId { get; set; }
        public int Ordering { get; set; }
        public string ComponentKeyId { get; set; }
        public int DetailType { get; set; }
        public int MaxRangedQuantity { get; set; }
        public int MinRangedQuantity { get; set; }
        public decimal Quantity { get; set; }
        public int QuantityType { get; set; }
        public string AttributesKey { get; set; }
        public ItemBE Component { get; set; }
    }
}
