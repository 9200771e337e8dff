/*
 * A sales-document cashier operation whose business account is normally found by the default
 * account getter, from the user, terminal, payment type and document type. The account can instead
 * be overridden with a forced online cashier account, and GetDefaultBusinessAccount prefers the
 * forced account whenever one has been set.
 */
namespace RalnoRa.BusinessAccountFlow.Operation
{
    using RalnoRa.BusinessAccountFlow.Utils;
    using RalnoRa.Entities;
    using RalnoRa.Utils;

    public class CashierAccountSalesOperation : CashierAccountSalesDocumentOperation
    {
        /// <summary>
        /// Null until ForceCashierAccountOfOperation succeeds; once set, it replaces the default
        /// lookup.
        /// </summary>
        private BusinessAccount _forcedBusinessAccountOperation;

        public CashierAccountSalesOperation(CashierAccountOperationRecord cashierOperationRecord, CashierAccountSalesDocument cashierSalesDocument, PaymentTypeBE paymentType, BusinessAccountGetterByDefaultEntityConfiguration defaultAccountGetter) : base(cashierOperationRecord, cashierSalesDocument, paymentType, defaultAccountGetter)
        {
            PaymentTypeBE = paymentType;
        }

        /// <summary>
        /// Built anew on each read, using GlobalVars.IsOffline and the payment type paired with the
        /// document's type.
        /// </summary>
        private DefaultBusinessAccountEntityConfiguration DefaultAccountConfigInSalesOperation => new DefaultBusinessAccountEntityConfiguration(GlobalVars.IsOffline)
        {
            CashierUser = User,
            CashierTerminal = Terminal,
            CashierPayment =
            (
                PaymentTypeBE,
                CashierAccountSalesDocument.DocumentType
            )
        };

        public void ForceCashierAccountOfOperation(BusinessAccount forcedBusinessAccount)
        {
            // The account is accepted only when its Id matches
            // GlobalVars.NextInvoiceDestinationCashier and it is an online cashier; otherwise
            // ArgumentException is thrown and the field stays unchanged.
            if ((forcedBusinessAccount.Id == GlobalVars.NextInvoiceDestinationCashier.Id & forcedBusinessAccount.IsOnlineCashier()) == false)
            {
                throw new System.ArgumentException("Only online cashiers setted by ALTERCASHIER function can be forced");
            }
            _forcedBusinessAccountOperation = forcedBusinessAccount;
        }

        protected override BusinessAccount GetDefaultBusinessAccount()
        {
            if (_forcedBusinessAccountOperation != null)
            {
                return _forcedBusinessAccountOperation;
            }

            return DefaultAccountConfigInSalesOperation != null
                ? DefaultBusinessAccountGetter.GetDefaultBusinessAccount(DefaultAccountConfigInSalesOperation)
                : null;
        }
    }
}
