/*
 * Holds a WooCommerce image record with its id, source address, name, alt text and nullable
 * created and modified timestamps.
 */
using System;

namespace RalnoRa.Entities.WooCommerce
{
    /// <summary>
    /// https://woocommerce.github.io/woocommerce-rest-api-docs/?shell#image-properties
    /// </summary>
    public class WooCommerceImage
    {
        public WooCommerceImage() {
            // The id starts at 0 rather than null, so a fresh image carries a zero id.
            this.id = 0;
            this.src = "";
            this.name = "";
            this.alt = "";
        }
        /// <summary>
        /// Runs the parameterless constructor first, which already sets id, name and alt to the
        /// same values, so only src ends up different.
        /// </summary>
        public WooCommerceImage(string src) : this()
        {
            this.src = src;
            this.id = 0;
            this.name = "";
            this.alt = "";
        }
        public long? id { get; set; }
        public DateTime? date_created { get; set; }
        public DateTime? date_created_gmt { get; set; }
        public DateTime? date_modified { get; set; }
        public DateTime? date_modified_gmt { get; set; }
        public string src { get; set; }
        public string name { get; set; }
        public string alt { get; set; }
    }
}
