/*
 * Keeps the details of one payment as static properties, so there is a single shared copy that
 * every caller reads and overwrites. Values stay in place until the next assignment replaces them.
 */
using System;

namespace RalnoRa.Entities.SIBS
{
    public static class InvoiceHelperMbwayPaymentDetails
    {
        public static Guid Guid { get; set; }
        public static int Type { get; set; }
        public static int Number { get; set; }
        public static int SerieId { get; set; }
        public static int DocumentTypeId { get; set; }
        public static String DocumentGuid { get; set; }
        public static int PaymentTypeId { get; set; }
        public static string PaymentMechanism { get; set; }
        public static String TransactionId { get; set; }
        /// <summary>
        /// Date is a non-nullable DateTime, so until it is assigned it reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public static DateTime Date { get; set; }
        public static String PhoneNumber { get; set; }
        public static decimal Amount { get; set; }
        public static int BusinessAccountId { get; set; }
        public static int Counter { get; set; }
        public static bool VerifySucess { get; set; }
        public static bool MbWay { get; set; }
    }
}
