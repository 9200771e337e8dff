namespace RalnoRa.BusinessAccountFlow.Operation
{
    using System.Collections.Generic;
    using System.Linq;
    using RalnoRa.Data;
    using RalnoRa.Entities;
    using RalnoRa.Utils;

    /// <summary>
    /// Groups the payment operations of one sales document so they can be posted either per payment
    /// or per distinct business account. The list given to the constructor is kept as is, and every
    /// getter hands back shallow clones.
    /// </summary>
    public class CashierAccountSalesDocumentOperationsComposer<T> : BusinessAccountFlowOperation
        where T : CashierAccountSalesDocumentOperation
    {
        private bool _isNewSalesDocumentOperation = true;
        private System.Guid _existingSalesDocumentOperationGuid;

        private readonly IReadOnlyCollection<T> _salesDocumentOperations;

        public CashierAccountSalesDocumentOperationsComposer(List<T> salesDocumentOperations, UserBE user, TerminalBE terminal) : base(user, terminal)
        {
            // Calling Any() on a null list throws ArgumentNullException before this check runs, so
            // only an empty list gets this message.
            if (!salesDocumentOperations.Any())
            {
                throw new System.ArgumentException("salesDocumentOperations can't be empty or null!");
            }
            _salesDocumentOperations = salesDocumentOperations;
        }

        public bool IsNewSalesDocumentOperation => _isNewSalesDocumentOperation;

        public System.Guid ExistingSalesDocumentOperationGuid => _existingSalesDocumentOperationGuid;

        /// <summary>
        /// Keeps the first operation seen for each business account id and drops the later ones, so
        /// their amounts are not added in. For example, three payments on accounts 5, 5 and 7 give
        /// two clones: the first for 5 and the one for 7.
        /// </summary>
        public List<T> GetSalesDocumentOperationsWithDifferentBusinessAccounts()
        {
            List<T> result = new List<T>();

            foreach (T operation in _salesDocumentOperations)
            {
                if (result.Exists(o => o.BusinessAccount.Id == operation.BusinessAccount.Id) == false)
                {
                    result.Add(operation.MakeShallowClone<T>());
                }
            }

            return result;
        }

        /// <summary>
        /// Payment operations that go to the cashier account, with all NU payments folded into one.
        /// The clones do not share fields with the originals, so resetting Amount here leaves the
        /// stored operations untouched. Because the merged NU operation is appended last, the
        /// output order differs from the input order.
        /// </summary>
        public List<T> GetCashierAccountSalesDocumentOperations()
        {
            // creates a clonned list to avoid change the original, as we change the payment type and amount later
            var paymentOpsList = _salesDocumentOperations.Select(s => s.MakeShallowClone<T>()).ToList();

            // checks if we have any operations with payment type NU (note unpaid), the negatives paymentOperations in this case represents the credit notes operations and they are here to offset the cash balance. The remaining positive operation of this list of "NU" operations is the invoice operation and they will be grouped thogeter, since the user will only see one amount, the balance remaining of amount paid minus the not paid amount
            List<T> notUnpaidOpList = paymentOpsList.Where(r => r.PaymentTypeBE.PaymentMechanism.Equals(PaymentMechanism.NU.ToString())).ToList();

            // makes sure the not unpaid operations list is not empty
            if (notUnpaidOpList != null && notUnpaidOpList.Count > 0)
            {
                // gets the first record of the "NU" operations
                T resultOp = notUnpaidOpList.First();

                // defines the amount sent by the user as the sum of all "NU" operations
                resultOp.Amount = notUnpaidOpList.Sum(r => r.Amount);

                // remove the "NU" operations from this throwaway list, to avoid duplication as we already did the calculations above
                paymentOpsList.RemoveAll(s => s.PaymentTypeBE.PaymentMechanism.Equals(PaymentMechanism.NU.ToString()));

                // adds this new resulting operation to the list
                paymentOpsList.Add(resultOp);
            }

            // this only removes the operations which does not will be send directly to cashier, this approach makes sure the value of the operation in the cashier account are going to be exactly the same as user declared, aka invoice payment amount minus the amount declared as not paid.
            paymentOpsList.RemoveAll(s => s.PaymentTypeBE.SendToCheckingAccount);
            // If the first NU operation's payment type sends to the checking account, the merged
            // NU amount is removed with it.
            return paymentOpsList;
        }

        /// <summary>
        /// Marks the composer as updating an existing operation. Once called, nothing shown sets it
        /// back to new.
        /// </summary>
        public void IsExistingSalesDocumentOperation(System.Guid existingSalesDocumentOperationGuid)
        {
            _existingSalesDocumentOperationGuid = existingSalesDocumentOperationGuid;
            _isNewSalesDocumentOperation = false;
        }

        public override BusinessAccount BusinessAccount { get; }

        public override BalanceTypes BalanceType => BalanceTypes.none;

        public override CashierMovementType MovementType => CashierMovementType.NotDefined;

        protected override string GetDefaultOperationComment()
        {
            return string.Empty;
        }
    }
}
