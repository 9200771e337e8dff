namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Utils;

    /// <summary>
    /// One attribute value chosen for an item (e.g. colour = red). A list of elements is kept in
    /// the database as one key, "|attributeId:valueId|attributeId:valueId|", so that a single pair
    /// can be searched with LIKE '%|a:v|%'.
    /// </summary>
    public class ItemAttributeElement
    {
        public int ItemAttributeId { get; set; }
        public int ItemAttributeValueId { get; set; }
        public decimal AttributeValue { get; set; }

        public static string GetKey(Tuple<int, int> attributeValue)
        {
            return "|" + attributeValue.Item1 + ":" + attributeValue.Item2 + "|";
        }

        public static string GetKey(List<ItemAttributeElement> attributes)
        {
            if (attributes == null || attributes.Count == 0)
                return string.Empty;
            return "|" + string.Join("|", attributes.Select(x => x.ItemAttributeId + ":" + x.ItemAttributeValueId)) + "|";
        }

        public static List<ItemAttributeElement> FromKey(string key)
        {
            var result = new List<ItemAttributeElement>();
            if (string.IsNullOrWhiteSpace(key))
                return result;
            foreach (var pair in key.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(':');
                int attributeId, valueId;
                if (parts.Length == 2 && int.TryParse(parts[0], out attributeId) && int.TryParse(parts[1], out valueId))
                    result.Add(new ItemAttributeElement { ItemAttributeId = attributeId, ItemAttributeValueId = valueId });
            }
            return result;
        }

        /// <summary>
        /// The key of the elements ordered by attribute id, so that the same choice made in any
        /// order gives the same key (used for the attribute price rows).
        /// </summary>
        public static string KeysCodeOrderByAttributeId(List<ItemAttributeElement> attributes)
        {
            return attributes == null ? string.Empty : GetKey(attributes.OrderBy(x => x.ItemAttributeId).ToList());
        }

        /// <summary>
        /// Orders the elements as the item's attributes are configured; attributes the item does
        /// not list keep their order at the end.
        /// </summary>
        public static List<ItemAttributeElement> ReorderAttributesByUserConfig(string itemKeyId, List<ItemAttributeElement> attributes)
        {
            if (attributes == null || itemKeyId == null || GlobalVars.GlobalListItemBE == null)
                return attributes;
            var item = GlobalVars.GlobalListItemBE.FirstOrDefault(x => x.KeyId == itemKeyId);
            if (item == null || item.AttributeInfo == null || item.AttributeInfo.Attributes == null)
                return attributes;
            var order = item.AttributeInfo.Attributes.Select(x => x.Id).ToList();
            return attributes.Select((x, i) => new { Element = x, Index = i })
                .OrderBy(x => order.IndexOf(x.Element.ItemAttributeId) < 0 ? int.MaxValue : order.IndexOf(x.Element.ItemAttributeId))
                .ThenBy(x => x.Index)
                .Select(x => x.Element)
                .ToList();
        }
    }

    public static class ItemAttributeElementExtensions
    {
        /// <summary>
        /// The values of the elements, e.g. "Red / XL"; with names, "Colour: Red; Size: XL".
        /// Unknown attributes or values are left out.
        /// </summary>
        public static string GetDescription(this List<ItemAttributeElement> attributes, bool withNames = false)
        {
            if (attributes == null || GlobalVars.GlobalDicItemAttribute == null)
                return string.Empty;
            var parts = new List<string>();
            foreach (var element in attributes)
            {
                ItemAttribute attribute;
                if (!GlobalVars.GlobalDicItemAttribute.TryGetValue(element.ItemAttributeId, out attribute))
                    continue;
                var value = attribute.Values.FirstOrDefault(x => x.Id == element.ItemAttributeValueId);
                if (value != null)
                    parts.Add(withNames ? attribute.Name + ": " + value.Value : value.Value);
            }
            return string.Join(withNames ? "; " : " / ", parts);
        }
    }
}
