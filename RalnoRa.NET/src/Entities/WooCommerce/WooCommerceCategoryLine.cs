/*
 * Holds a WooCommerce category reference by nullable id, name and slug.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RalnoRa.Entities.WooCommerce
{
    public class WooCommerceCategoryLine
    {
        public int? id { get; set; }
        public string name { get; set; }
        public string slug { get; set; }
        /// <summary>
        /// Name and slug start as empty strings, so they are not null until reassigned.
        /// </summary>
        public WooCommerceCategoryLine()
        {
            this.name = "";
            this.slug = "";
        }
    }
}
