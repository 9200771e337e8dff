/*
 * JSON body that confirms a wallet payment: fixed service and type values, plus the one-time
 * password and the id of the authorizing parent transaction.
 */
using Newtonsoft.Json;
using System;

namespace RalnoRa.Entities.Guita
{
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once UnusedAutoPropertyAccessor.Global
    public class GeneratePayment
    {
        /// <summary>
        /// Get-only with an initializer, so every instance sends the same value.
        /// </summary>
        [JsonProperty("service")]
        public string Service { get; } = "wallet";
        [JsonProperty("type")]
        public string Type { get; } = "confirmation";
        [JsonProperty("otp")]
        public string Otp { get; set; }
        [JsonProperty("parent_transaction_id")]
        public string ParentTransactionId { get; set; }
    }
}
