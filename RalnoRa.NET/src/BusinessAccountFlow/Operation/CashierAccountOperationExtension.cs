/*
 * Derives a destination opening operation from another cashier operation. It reuses that
 * operation's account, user, terminal and default account getter, copies its shift and session
 * date, and stamps the creation date with the current time.
 */
namespace RalnoRa.BusinessAccountFlow.Operation
{
    public static class CashierAccountOperationExtension
    {
        public static CashierAccountDestinationOpeningOperation ToCashierAccountDestinationOpeningOperation(this CashierAccountOperation cashierAccountOperation)
        {
            CashierAccountDestinationOpeningOperation cashierAccountDestinationOpening = new CashierAccountDestinationOpeningOperation(new CashierAccountOperationRecord(cashierAccountOperation.BusinessAccount, cashierAccountOperation.User, cashierAccountOperation.Terminal), cashierAccountOperation.DefaultBusinessAccountGetter)
            {
                Shift = cashierAccountOperation.Shift,
                ApplicationSessionDate = cashierAccountOperation.ApplicationSessionDate,
                CreationDate = System.DateTime.Now,
            };

            // Runs only after the object initializer, so shift and dates are already set when the
            // source operation is handed to the new opening.
            cashierAccountDestinationOpening.ForceBusinessAccountFromOtherCashierOperation(cashierAccountOperation);

            return cashierAccountDestinationOpening;
        }
    }
}
