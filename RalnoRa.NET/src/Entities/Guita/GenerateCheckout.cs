using System;
using Newtonsoft.Json;

namespace RalnoRa.Entities.Guita
{
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once UnusedAutoPropertyAccessor.Global
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once IdentifierTypo
    public class GenerateCheckout
    {

        /// <summary>
        /// Service and Type have getters only, so they are always written as "wallet" and
        /// "authorization" and cannot be changed per request.
        /// </summary>
        [JsonProperty("service")]
        public string Service { get; } = "wallet";
        [JsonProperty("type")]
        public string Type { get; } = "authorization";
        [JsonProperty("mobile")]
        public string Mobile { get; set; }
        /// <summary>
        /// Sent as a JSON number. The amount in Transaction is read back as a string.
        /// </summary>
        [JsonProperty("amount")]
        public decimal Amount { get; set; }



    }
}
