namespace RalnoRa.Entities.B2B
{
    /// <summary>
    /// Access settings for a partner on the extranet.
    /// </summary>
    public class B2BAccessConfig
    {
        /// <summary>
        /// VAT number of the extranet client
        /// </summary>
        public string Vat { get; set; }

        /// <summary>
        /// credential used to access the extranet
        /// </summary>
        public string MyXDCredentialId { get; set; }

        /// <summary>
        /// If true, client is searchable on WEBMap
        /// </summary>
        public bool PublicSearch { get; set; }

        /// <summary>
        /// Token to share client to other extranet clients
        /// </summary>
        public string ShareableAuthCode { get; set; }
    }
}
