/*
 * Ties a cashier movement to its record's user, terminal and cashier account, and to a getter for
 * default accounts. The reported account is chosen on every read: first an account forced from
 * another operation, then the subclass default, then the record's cashier account.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.BusinessAccountFlow.Operation
{
    public abstract class CashierAccountOperation : BusinessAccountFlowOperation
    {
        private readonly BusinessAccount _cashierAccount;
        private BusinessAccount _businessAccountFromSourceCashierOperation;

        protected CashierAccountOperation(CashierAccountOperationRecord cashierOperationRecord,
            BusinessAccountGetterByDefaultEntityConfiguration defaultAccountGetter) : base(cashierOperationRecord.User, cashierOperationRecord.Terminal)
        {
           _cashierAccount = cashierOperationRecord.CashierAccount;
            DefaultBusinessAccountGetter = defaultAccountGetter;
        }

        /// <summary>
        /// GetDefaultBusinessAccount runs on each read, so every read of this property repeats the
        /// lookup.
        /// </summary>
        public override BusinessAccount BusinessAccount => _businessAccountFromSourceCashierOperation ?? GetDefaultBusinessAccount() ?? _cashierAccount;
        public BusinessAccountGetterByDefaultEntityConfiguration DefaultBusinessAccountGetter { get; }

        protected DefaultBusinessAccountEntityConfiguration DefaultBusinessAccountEntityConfigurationInOperation => new DefaultBusinessAccountEntityConfiguration(false)
        {
            CashierUser = User,
            CashierTerminal = Terminal
        };
        
        public void ForceBusinessAccountFromOtherCashierOperation(CashierAccountOperation cashierAccountOperation)
        {
            // The other operation's account is evaluated once here, so later changes to that
            // operation are not picked up. A null result leaves the fallback chain in force.
            _businessAccountFromSourceCashierOperation = cashierAccountOperation.BusinessAccount;
        }

        protected abstract BusinessAccount GetDefaultBusinessAccount();
    }
}
