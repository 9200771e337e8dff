namespace RalnoRa.Entities
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The attributes an item is sold with and how they set its price.
    /// </summary>
    public class ItemAttributeInfo
    {
        public ItemAttributeInfo()
        {
            Attributes = new List<ItemAttribute>();
            AttributePriceInfo = new ItemAttributePriceInfo(this);
        }

        public List<ItemAttribute> Attributes { get; set; }
        public ItemAttributePriceInfo AttributePriceInfo { get; set; }
        public ItemAttributePriceMode PriceMode { get; set; }

        public bool HasAttributes
        {
            get { return Attributes != null && Attributes.Count > 0; }
        }

        /// <summary>
        /// The ids of the attributes that ask for a price, i.e. the ones the price rows depend on.
        /// </summary>
        public List<int> GetPriceAttributes()
        {
            return Attributes.Where(x => x.AskPrice).Select(x => x.Id).ToList();
        }
    }
}
