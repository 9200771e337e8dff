/*
 * Maps a payment transaction to and from JSON with snake_case field names; the amount is kept as
 * text. The two subclasses differ only in status_reason: TransactionData holds the raw code
 * string, and TransactionDataResponse holds an object with description and message.
 */
using Newtonsoft.Json;
using System;

namespace RalnoRa.Entities.Guita
{
    public class Transaction
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("service")]
        public string Service { get; set; }
        [JsonProperty("parent_transaction_id")]
        public string ParentTransactionId { get; set; }
        [JsonProperty("mobile")]
        public string Mobile { get; set; }
        [JsonProperty("amount")]
        public string Amount { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        /// <summary>
        /// A missing, null or unparsable status_datetime makes deserialization fail, because the
        /// property is a non-nullable DateTime.
        /// </summary>
        [JsonProperty("status_datetime")]
        public DateTime StatusDateTime { get; set; }
    }

    public class TransactionData : Transaction
    {
        [JsonProperty("status_reason")]
        public string StatusReason { get; set; }
    }

    public class TransactionDataResponse : Transaction
    {
        [JsonProperty("status_reason")]
        public DictionaryResponseTransaction.ResponseDetails StatusReason { get; set; }
    }
}
