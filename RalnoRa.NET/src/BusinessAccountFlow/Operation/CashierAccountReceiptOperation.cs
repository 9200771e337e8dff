/*
 * A sales document operation for a receipt. Its default account is looked up with the user, the
 * terminal, and the pair of payment type and document type. When the getter returns null, it falls
 * back to the record's cashier account.
 */
using RalnoRa.Entities;

namespace RalnoRa.BusinessAccountFlow.Operation
{
    public class CashierAccountReceiptOperation : CashierAccountSalesDocumentOperation
    {
        public CashierAccountReceiptOperation(CashierAccountOperationRecord cashierOperationRecord,
            CashierAccountSalesDocument cashierSalesDocument, PaymentTypeBE paymentType,
            BusinessAccountGetterByDefaultEntityConfiguration defaultAccountGetter) : base(cashierOperationRecord,
            cashierSalesDocument, paymentType, defaultAccountGetter)
        {
            PaymentTypeBE = paymentType;
        }


        protected override BusinessAccount GetDefaultBusinessAccount()
        {
            return DefaultAccountConfigInSalesDocumentOperation != null ? DefaultBusinessAccountGetter.GetDefaultBusinessAccount(DefaultAccountConfigInSalesDocumentOperation) : null;
        }
    }
}
