/*
 * Models the opening movement on the destination cashier account, and this movement is always a
 * credit. Until an amount is assigned, it reports the account's working capital. Its account is
 * resolved from the user and terminal through the injected getter, with the global offline flag.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.BusinessAccountFlow.Operation
{
    public class CashierAccountDestinationOpeningOperation : CashierAccountOpeningOperation
    {
        private decimal? _amount;

        public CashierAccountDestinationOpeningOperation(CashierAccountOperationRecord cashierOperationRecord,
            BusinessAccountGetterByDefaultEntityConfiguration defaultAccountGetter) : base(cashierOperationRecord,
            defaultAccountGetter)
        {
        }

        public override BalanceTypes BalanceType => BalanceTypes.credit;

        public override decimal Amount
        {
            get
            {
                // The nullable field tells "never set" apart from an explicit 0: with a working
                // capital of 200, Amount is 200 until it is assigned, and it stays 0 after 0 is
                // assigned.
                return _amount ?? BusinessAccount.WorkingCapital;
            }
            set { _amount = value; }
        }

        public CashierAccountOriginOpeningOperation OriginOpeningOperation { get; set; }

        private DefaultBusinessAccountEntityConfiguration DefaultAccountConfigInDestinationOpeningOperation => new DefaultBusinessAccountEntityConfiguration(GlobalVars.IsOffline)
        {
            CashierUser = User,
            CashierTerminal = Terminal
        };

        protected override BusinessAccount GetDefaultBusinessAccount()
        {
            return DefaultAccountConfigInDestinationOpeningOperation != null ? DefaultBusinessAccountGetter.GetDefaultBusinessAccount(DefaultAccountConfigInDestinationOpeningOperation) : null;
        }

        protected override string GetDefaultOperationComment()
        {
            // The default comment is a translated label followed by the account Id.
            return string.Format("{0} - {1}", Language.Translate(42224), BusinessAccount.Id);
        }
    }
}
