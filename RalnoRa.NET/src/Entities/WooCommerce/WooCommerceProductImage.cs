/*
 * Plain data classes for JSON mapping: WordPressObject carries an id, an error with code, message
 * and status data, and a guid with rendered and raw text.
 */
namespace RalnoRa.Entities.WooCommerce
{
    public class WordPressObject
    {
        public int id { get; set; }
        /// <summary>
        /// Stays null when deserialized JSON has no error member.
        /// </summary>
        public WordPressError error { get; set; }
        public WordPressGuid guid { get; set; }
    }

    public class WordPressError
    {
        public class WooCommerceErrorData
        {
            public int status { get; set; }
            public int resource_id { get; set; }
        }

        public string code { get; set; }
        public string message { get; set; }
        public WooCommerceErrorData data { get; set; }
    }

    public class WordPressGuid
    {
        public string rendered { get; set; }
        public string raw { get; set; }
    }
}
