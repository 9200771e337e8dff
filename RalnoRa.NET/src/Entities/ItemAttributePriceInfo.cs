namespace RalnoRa.Entities
{
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;

    /// <summary>
    /// The price rows of an item per combination of its price attributes (table
    /// ItemAttributePrices).
    /// </summary>
    public class ItemAttributePriceInfo
    {
        private readonly ItemAttributeInfo _owner;

        public ItemAttributePriceInfo(ItemAttributeInfo owner)
        {
            _owner = owner;
            Prices = new List<ItemAttributePrices>();
        }

        public List<ItemAttributePrices> Prices { get; set; }

        public ItemAttributePriceMode PriceMode
        {
            get { return _owner == null ? ItemAttributePriceMode.Undefined : _owner.PriceMode; }
        }

        public bool HasPriceMode
        {
            get { return PriceMode != ItemAttributePriceMode.Undefined; }
        }

        public ItemAttributePrices GetItemAttributePrice(List<ItemAttributeElement> priceAttributes)
        {
            var key = ItemAttributeElement.KeysCodeOrderByAttributeId(priceAttributes);
            return Prices.FirstOrDefault(x => x.ItemAttributeCode == key);
        }

        /// <summary>
        /// Price line 0 is the purchase price, 1 to 5 the retail price lines. A combination with
        /// no row has no price (zero).
        /// </summary>
        public Price GetPrice(int priceLine, List<ItemAttributeElement> priceAttributes)
        {
            var prices = GetItemAttributePrice(priceAttributes);
            if (prices == null)
                return new Price();
            return priceLine == 0 ? prices.PurchasePrice : prices.GetRetailPrice(priceLine);
        }
    }
}
