namespace RalnoRa.Entities.WooCommerce
{
    /// <summary>
    /// A term (value) of a shop attribute, as the shop's REST API lists it under the attribute.
    /// </summary>
    public class WooCommerceAttributeTerm
    {
        public int id { get; set; }
        public string name { get; set; }
        public string slug { get; set; }
    }
}
