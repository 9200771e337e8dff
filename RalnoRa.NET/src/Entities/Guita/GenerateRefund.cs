/*
 * JSON body asking for a wallet refund of the transaction named by ParentTransactionId; the
 * service and type values are fixed.
 */
using Newtonsoft.Json;
using System;

namespace RalnoRa.Entities.Guita
{
    public class GenerateRefund
    {
        [JsonProperty("service")]
        public string Service { get; } = "wallet";
        [JsonProperty("type")]
        public string Type { get; } = "refund";
        [JsonProperty("parent_transaction_id")]
        public string ParentTransactionId { get; set; }
    }
}
