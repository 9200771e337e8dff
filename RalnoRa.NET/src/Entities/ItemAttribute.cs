namespace RalnoRa.Entities
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// An item attribute (table ItemAttribute) with its values. Per item, StockControl and
    /// AskPrice come from the item's mapping.
    /// </summary>
    public class ItemAttribute
    {
        public ItemAttribute()
        {
            Values = new List<ItemAttributeValue>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public int BarcodeDigits { get; set; }
        public bool StockControl { get; set; }
        public bool AskPrice { get; set; }
        public List<ItemAttributeValue> Values { get; set; }

        public ItemAttribute Clone()
        {
            var clone = (ItemAttribute)this.MemberwiseClone();
            clone.Values = this.Values.Select(x => x.Clone()).ToList();
            return clone;
        }
    }
}
