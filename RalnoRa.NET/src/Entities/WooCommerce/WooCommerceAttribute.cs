/*
 * Holds one WooCommerce product attribute in the shape used under the "attributes" endpoint, and
 * builds a new one from an ItemAttribute.
 */
using System.Collections.Generic;

namespace RalnoRa.Entities.WooCommerce
{
    public class WooCommerceAttribute
    {
        public const string Endpoint = "attributes";
        public int id { get; set; }
        public string name { get; set; }
        public string slug { get; set; }
        public string type { get; set; }
        public string order_by { get; set; }
        public bool has_archives { get; set; }
        public List<WooCommerceAttributeTerm> terms { get; set; }
        /// <summary>
        /// Sets only name and an order_by of "name"; id, slug, type, has_archives and terms keep
        /// their defaults, so terms stays null.
        /// </summary>
        public static WooCommerceAttribute From(ItemAttribute attribute)
        {
            return new WooCommerceAttribute()
            {
                name = attribute.Name,
                order_by = "name"
            };
        }
    }
}
