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

        /// <summary>
        /// Every choice of one value for each attribute (with onlyPriceAttributes, for each
        /// attribute that asks for a price), in the order the attributes are configured. An
        /// attribute without values leaves no combination.
        /// </summary>
        public List<List<ItemAttributeElement>> GenerateAllCombinations(bool onlyPriceAttributes)
        {
            var attributes = Attributes.Where(x => !onlyPriceAttributes || x.AskPrice).ToList();
            var combinations = new List<List<ItemAttributeElement>>();
            if (attributes.Count == 0)
                return combinations;

            combinations.Add(new List<ItemAttributeElement>());
            foreach (var attribute in attributes)
            {
                var next = new List<List<ItemAttributeElement>>();
                foreach (var combination in combinations)
                {
                    foreach (var value in attribute.Values ?? new List<ItemAttributeValue>())
                    {
                        next.Add(new List<ItemAttributeElement>(combination)
                        {
                            new ItemAttributeElement { ItemAttributeId = attribute.Id, ItemAttributeValueId = value.Id }
                        });
                    }
                }
                combinations = next;
            }
            return combinations;
        }
    }
}
