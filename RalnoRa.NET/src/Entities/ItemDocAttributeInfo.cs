namespace RalnoRa.Entities
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The attribute values chosen on a document line.
    /// </summary>
    public class ItemDocAttributeInfo
    {
        public List<ItemAttributeElement> Attributes { get; set; }

        /// <summary>
        /// The chosen values of the given attributes.
        /// </summary>
        public List<ItemAttributeElement> GetElements(List<int> attributeIds)
        {
            if (Attributes == null || attributeIds == null)
                return new List<ItemAttributeElement>();
            return Attributes.Where(x => attributeIds.Contains(x.ItemAttributeId)).ToList();
        }
    }
}
