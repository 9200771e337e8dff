/*
 * Immutable bundle of the cashier account, user and terminal that CashierAccountOperation is
 * constructed from.
 */
using RalnoRa.Entities;

namespace RalnoRa.BusinessAccountFlow.Operation
{
    public class CashierAccountOperationRecord
    {
        public CashierAccountOperationRecord(BusinessAccount businessAccount, UserBE user, TerminalBE terminal)
        {
            CashierAccount = businessAccount;
            User = user;
            Terminal = terminal;
        }

        public BusinessAccount CashierAccount { get; }
        public UserBE User { get; }
        public TerminalBE Terminal { get; }
    }
}
