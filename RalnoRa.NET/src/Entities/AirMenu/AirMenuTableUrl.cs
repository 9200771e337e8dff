namespace RalnoRa.Entities.AirMenu
{
    /// <summary>
    /// Entity to be serialized/deserialized into/from JSON representing an AirMenu Table's URL.
    /// </summary>
    public class AirMenuTableUrl
    {
        /// <summary>
        /// Table identifier the URL belongs to.
        /// </summary>
        public int TableId { get; set; }
        public string Url { get; set; }
    }
}
