/*
 * Base for cashier movements generated by a sales document. The document type decides the balance
 * type, and the movement is always a sale. The default account lookup also receives the payment
 * type paired with the document type. The default comment joins the document identifier, the
 * payment description and an optional observation.
 */
using System.Text;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.BusinessAccountFlow.Operation
{
    public abstract class CashierAccountSalesDocumentOperation : CashierAccountOperation
    {
        protected CashierAccountSalesDocumentOperation(CashierAccountOperationRecord cashierOperationRecord,
            CashierAccountSalesDocument cashierSalesDocument, PaymentTypeBE paymentType,
            BusinessAccountGetterByDefaultEntityConfiguration defaultAccountGetter) : base(cashierOperationRecord,
            defaultAccountGetter)
        {
            CashierAccountSalesDocument = cashierSalesDocument;
            PaymentTypeBE = paymentType;
        }

        public CashierAccountSalesDocument CashierAccountSalesDocument { get; }
        public string PaymentDescription { get; set; }
        public string EntityKeyId { get; set; }
        public AccountHeadingBE AccountHeading { get; set; }

        public override BalanceTypes BalanceType
        {
            get
            {
                // Applies GetInverse to the document type's cashier flow, so the ledger side comes
                // from the document and not from each operation.
                return (this.CashierAccountSalesDocument.DocumentType.CashierFlow).GetInverse();
            }
        }

        public override CashierMovementType MovementType => CashierMovementType.sales;

        protected DefaultBusinessAccountEntityConfiguration DefaultAccountConfigInSalesDocumentOperation =>
            new DefaultBusinessAccountEntityConfiguration(false)
            {
                CashierUser = User,
                CashierTerminal = Terminal,
                CashierPayment = (PaymentTypeBE, CashierAccountSalesDocument.DocumentType)
            };

        protected override string GetDefaultOperationComment()
        {
            var commentBuilder = new StringBuilder();
            // With identifier D and description Cash this yields "D - Cash"; a null description
            // still leaves the trailing separator.
            commentBuilder.Append(CashierAccountSalesDocument.DocumentIdentifier + " - " + PaymentDescription);

            if (!string.IsNullOrEmpty(CashierAccountSalesDocument.DocumentObservation))
            {
                commentBuilder.Append(" - " + CashierAccountSalesDocument.DocumentObservation);
            }

            return commentBuilder.ToString();
        }

        public T MakeShallowClone<T>() where T : CashierAccountSalesDocumentOperation
        {
            // MemberwiseClone copies fields only, so the clone shares the sales document, user,
            // terminal and forced account. The as cast yields null when this object is not a T.
            return this.MemberwiseClone() as T;
        }
    }
}
