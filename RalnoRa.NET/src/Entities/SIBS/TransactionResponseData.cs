/*
 * Holds transaction replies in two shapes. TransactionResponseData wraps a single TransactionData,
 * while TransactionResponseDataList carries a list of them with the paging counters inline. Both
 * share the success flag, error text, status code and report list.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities.SIBS
{
    public class TransactionResponseData
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public TransactionData Data { get; set; }
        public int StatusCode { get; set; }
        public List<object> Report { get; set; }
    }

    public class TransactionResponseDataList
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public List<TransactionData> Items { get; set; }
        public List<object> Report { get; set; }
        /// <summary>
        /// These paging members keep lower-case names, unlike every other member of the class.
        /// </summary>
        public int countRecords { get; set; }
        public int limit { get; set; }
        public int countPages { get; set; }
        public int currentPage { get; set; }
        public int StatusCode { get; set; }
    }
    public class TransactionData
    {
        public string TransactionId { get; set; }
        public string TransactionSignature { get; set; }
        public string Description { get; set; }
        public string PaymentMethod { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// TotalAmount is a double, unlike the decimal amounts used by the SMS payment rows.
        /// </summary>
        public double TotalAmount { get; set; }
        public string Currency { get; set; }
        public string UserId { get; set; }
        public string ReferenceMB { get; set; }
        public string RowKey { get; set; }
        /// <summary>
        /// CreateDate is nullable, so a missing creation time stays null.
        /// </summary>
        public DateTime? CreateDate { get; set; }
    }
}
