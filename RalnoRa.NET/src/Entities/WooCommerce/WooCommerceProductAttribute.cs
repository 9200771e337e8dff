/*
 * Holds one product attribute's fields for JSON mapping; visible and variation start as true when
 * an instance is created.
 */
using MessagePack.Formatters;

namespace RalnoRa.Entities.WooCommerce
{
    public class WooCommerceProductAttribute
    {
        private string _nameIgnored = null;

        public string[] options;
        public string option;

        public int id { get; set; }
        public string name { get; set; }

        /// <summary>
        /// Returns name until a value is assigned, and assigning null restores that fallback;
        /// JsonIgnore keeps it out of Newtonsoft serialization.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string nameIgnored { get => (_nameIgnored == null ? name : _nameIgnored); set => _nameIgnored = value; }
        public int position { get; set; }
        public bool visible = true;
        public bool variation = true;
    }
}
