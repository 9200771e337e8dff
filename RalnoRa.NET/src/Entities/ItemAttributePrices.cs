namespace RalnoRa.Entities
{
    using RalnoRa.Entities.CommonStructures;

    /// <summary>
    /// One row of ItemAttributePrices: the prices of an item for one combination of price
    /// attributes (ItemAttributeCode, ordered by attribute id).
    /// </summary>
    public class ItemAttributePrices
    {
        private readonly Price[] _retailPrices = new Price[5];

        public ItemAttributePrices()
        {
        }

        public ItemAttributePrices(string itemAttributeCode)
        {
            ItemAttributeCode = itemAttributeCode;
        }

        public string ItemKeyId { get; set; }
        public string ItemAttributeCode { get; set; }
        public Price PurchasePrice { get; set; }

        public Price GetRetailPrice(int priceLine)
        {
            return _retailPrices[priceLine - 1];
        }

        public void SetRetailPrice(int priceLine, Price price)
        {
            _retailPrices[priceLine - 1] = price;
        }
    }
}
