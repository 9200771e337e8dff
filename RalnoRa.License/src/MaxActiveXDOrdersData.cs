namespace RalnoRa.License
{
    /// <summary>
    /// Class that holds the maximum number of active orders of a license
    /// </summary>
    public class MaxActiveXDOrdersData
    {
        /// <summary>
        /// Key of the licence
        /// </summary>
        public string KeyId { get; set; }

        /// <summary>
        /// Countrykey
        /// </summary>
        public string CountryKey { get; set; }

        /// <summary>
        /// Maximum number of active orders
        /// </summary>
        public int MaxActiveXDOrders { get; set; }
    }
}
