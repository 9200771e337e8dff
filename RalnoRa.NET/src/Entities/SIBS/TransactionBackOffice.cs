/*
 * Describes a transaction status reply as nested objects. The envelope carries success, error
 * text, status code and report. Data holds merchant details, amount, execution times, payment
 * status and a return status with a code, a message and a description. No name attributes are set,
 * so any mapping has to go by the member names.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities.SIBS
{
    public class TransactionBackOfficeResponse
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public TransactionDatas Data { get; set; }
        public int StatusCode { get; set; }
        public List<object> Report { get; set; }
    }

    public class TransactionDatas
    {
        public Merchant Merchant { get; set; }
        public String TransactionRecipientId { get; set; }
        /// <summary>
        /// The transaction timestamp is kept as a raw string, while the Execution times are typed
        /// DateTime values.
        /// </summary>
        public String TransactionTimestamp { get; set; }
        public Amount Amount { get; set; }
        public String TransactionId { get; set; }
        public Execution Execution { get; set; }
        public String PaymentStatus { get; set; }
        public ReturnStatus ReturnStatus { get; set; }
    }

    public class Merchant
    {
        /// <summary>
        /// TerminalId is nullable, so an absent value stays null instead of becoming zero.
        /// </summary>
        public int? TerminalId { get; set; }
        public string MerchantTransactionId { get; set; }
        public string MerchantTransactionTimestamp { get; set; }
        public OriginalTransaction OriginalTransaction { get; set; }
    }

    public class Amount
    {
        public double Value { get; set; }
        public string Currency { get; set; }
    }

    public class Execution
    {
        /// <summary>
        /// StartTime and EndTime are non-nullable, so when they are unset they read as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    public class ReturnStatus
    {
        public string StatusCode { get; set; }
        public string StatusMsg { get; set; }
        public string StatusDescription { get; set; }
    }

    public class OriginalTransaction
    {
        public string Id { get; set; }
        /// <summary>
        /// Datetime is nullable here, so a missing original transaction time can be told apart from
        /// a real one.
        /// </summary>
        public DateTime? Datetime { get; set; }
    }
}
