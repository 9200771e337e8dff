using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    public static partial class Extensions
    {
        /// <summary>
        /// A payment type whose money goes to a bank account issues a bank receipt.
        /// </summary>
        public static bool IssueBankReceipt(PaymentTypeBE paymentType)
        {
            return paymentType != null && paymentType.BusinessAccountId > 0;
        }
    }
}
