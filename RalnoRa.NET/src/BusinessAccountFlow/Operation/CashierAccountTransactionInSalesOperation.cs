/*
 * A sales-document cashier operation for cash moved in or out during a sale. The movement type is
 * fixed at construction and drives the balance type, movement type and default comment.
 */
namespace RalnoRa.BusinessAccountFlow.Operation
{
    using RalnoRa.BusinessAccountFlow.Utils;
    using RalnoRa.Entities;
    using RalnoRa.Utils;

    public class CashierAccountTransactionInSalesOperation : CashierAccountSalesOperation
    {
        private readonly CashierMovementType _cashierMovementType;

        public CashierAccountTransactionInSalesOperation(CashierMovementType cashierMovementType, CashierAccountOperationRecord cashierOperationRecord, CashierAccountSalesDocument cashierSalesDocument, PaymentTypeBE paymentType, BusinessAccountGetterByDefaultEntityConfiguration defaultAccountGetter) : base(cashierOperationRecord, cashierSalesDocument, paymentType, defaultAccountGetter)
        {
            // Only Inlet or Outlet pass; any other movement type throws before anything is
            // assigned.
            if (cashierMovementType is not CashierMovementType.Inlet and not CashierMovementType.Outlet)
            {
                throw new System.ArgumentException("cashierMovementType is invalid here!");
            }

            PaymentTypeBE = paymentType;
            _cashierMovementType = cashierMovementType;
        }

        /// <summary>
        /// The balance side is derived from the movement type, so the two cannot disagree.
        /// </summary>
        public override BalanceTypes BalanceType => _cashierMovementType.GetCorrespondingBalanceType();

        public override CashierMovementType MovementType => _cashierMovementType;

        protected override string GetDefaultOperationComment()
        {
            return _cashierMovementType.GetEnumDisplayName();
        }
    }
}
