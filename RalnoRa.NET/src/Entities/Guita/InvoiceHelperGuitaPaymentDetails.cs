/*
 * Static state for a single payment in progress, shared by all code in the process.
 */
using System;

namespace RalnoRa.Entities.Guita
{
    public static class InvoiceHelperGuitaPaymentDetails
    {
        public static Guid DocumentGuid { get; set; }
        public static Guid TransactionId { get; set; }
        public static decimal Amount { get; set; }
        public static int Counter { get; set; }
        public static bool IsVerificationSuccessful { get; set; } = false;
        public static bool IsGuitaPayment { get; set; } = false;

        /// <summary>
        /// Clears only the counter, the verification flag and the transaction id; DocumentGuid,
        /// Amount and IsGuitaPayment keep their values.
        /// </summary>
        public static void ResetValues()
        {
            Counter = 0;
            IsVerificationSuccessful = false;
            TransactionId = Guid.Empty;
        }
    }
}
