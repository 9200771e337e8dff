namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Access to the loyalty service: its address, the keys and the store name.
    /// </summary>
    public class QeroSettings
    {
        public string ApiUrl { get; set; }
        public string QeroApiKey { get; set; }
        public string ExternalApiKey { get; set; }
        public string StoreName { get; set; }
    }
}
