/*
 * Models the closing movement of a cashier session and the amounts declared at closure. The amount
 * is stored with its sign but read as an absolute value, and the sign alone decides the balance
 * type. GetClosedCashierAccountSession stamps the session given at construction. The default
 * account is looked up from the user and terminal through the injected getter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.BusinessAccountFlow.Utils;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.BusinessAccountFlow.Operation
{
    public class CashierAccountClosureOperation : CashierAccountOperation
    {
        /// <summary>
        /// The session this closure applies to; GetClosedCashierAccountSession fills in its closing
        /// fields and returns it.
        /// </summary>
        private readonly CashierAccountSession _currentCashierAccountSession;
        private decimal _amount;

        public CashierAccountClosureOperation(CashierAccountOperationRecord cashierOperationRecord, CashierAccountSession currentSession, BusinessAccountGetterByDefaultEntityConfiguration defaultAccountGetter)
            : base(cashierOperationRecord, defaultAccountGetter)
        {
            _currentCashierAccountSession = currentSession;
        }

        public int Id { get; set; }
        public DocumentCurrencyBE DocumentCurrency { get; set; }
        public BusinessAccount DestinationCashierAccount { get; set; }
        public CashierSessionClosureDeclaration CashierSessionClosureDeclaration { get; set; }

        public override decimal Amount
        {
            get
            {
                // The getter hides the sign: -50 and 50 both read as 50, and BalanceType below
                // reads the raw field to tell them apart.
                if (_amount < 0)
                {
                    return -_amount;
                }

                return _amount;
            }
            set
            {
                _amount = value;
            }
        }

        /// <summary>
        /// Reads the signed field: a positive amount is a debit, while zero or a negative amount is
        /// a credit.
        /// </summary>
        public override BalanceTypes BalanceType => _amount > 0 ? BalanceTypes.debit : BalanceTypes.credit;
        public override CashierMovementType MovementType => CashierMovementType.Closing;

        private DefaultBusinessAccountEntityConfiguration DefaultAccountConfigInCashierAccountClosureOperation => new DefaultBusinessAccountEntityConfiguration(GlobalVars.IsOffline)
        {
            CashierUser = User,
            CashierTerminal = Terminal
        };

        public CashierAccountSession GetClosedCashierAccountSession()
        {
            // A session that already has an end date is returned unchanged, so a second call keeps
            // the first closing user, time and balance.
            if (_currentCashierAccountSession.EndDate.HasValue)
            {
                return _currentCashierAccountSession;
            }

            _currentCashierAccountSession.CloseSalesmanId = User.Id;
            _currentCashierAccountSession.EndDate = DateTime.Now;
            // Balance receives the non-negative Amount, not the signed field.
            _currentCashierAccountSession.Balance = Amount;

            return _currentCashierAccountSession;
        }

        protected override BusinessAccount GetDefaultBusinessAccount()
        {
            // Resolves the account from a fresh configuration carrying this operation's user and
            // terminal, with the global offline flag passed to its constructor.
            return DefaultAccountConfigInCashierAccountClosureOperation != null ? DefaultBusinessAccountGetter.GetDefaultBusinessAccount(DefaultAccountConfigInCashierAccountClosureOperation) : null;
        }

        protected override string GetDefaultOperationComment()
        {
            return string.Format("{0} - {1}", Language.Translate(42227), BusinessAccount);
        }
    }

    public class CashierSessionClosureDeclaration
    {
        public List<CashierAccountSessionDeclaration> CardDeclarations { get; set; }
        public List<CashierAccountSessionDeclaration> OthersDeclarations { get; set; }
        public List<CashierAccountSessionDeclaration> CurrencyDeclarations { get; set; }

        public decimal GetTotalDeclared()
        {
            // Each list must be non-null, since LINQ Sum throws on a null source. An empty list
            // adds zero, so cards of 30, no other declarations and currencies of 20 give 50.
            return
                this.CardDeclarations.Sum(c => c.Amount) +
                this.OthersDeclarations.Sum(o => o.Amount) +
                this.CurrencyDeclarations.Sum(c => c.Amount);
        }
    }
}
