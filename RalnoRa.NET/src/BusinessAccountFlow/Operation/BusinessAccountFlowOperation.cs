/*
 * Carries the data shared by every cashier account movement (user, terminal, shift, payment type,
 * amount, session date, comment), while subclasses supply the account, the balance type, the
 * movement type and the default comment.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.BusinessAccountFlow.Operation
{
    public abstract class BusinessAccountFlowOperation
    {
        private string _comments;
        private DateTime _applicationSessionDate;

        protected BusinessAccountFlowOperation(UserBE user, TerminalBE terminal)
        {
            User = user;
            Terminal = terminal;
        }

        public UserBE User { get; }
        public TerminalBE Terminal { get; }
        public abstract BusinessAccount BusinessAccount { get; }
        public int Shift { get; set; }
        public PaymentTypeBE PaymentTypeBE { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual DateTime ApplicationSessionDate {
            get { return _applicationSessionDate; }
            // Only the date part is kept, so a value at 18:45 is stored as midnight of that day.
            set { _applicationSessionDate = value.Date; }
        }
        public virtual string Comments
        {
            // Without an explicit comment, each read rebuilds the subclass default, and assigning
            // null brings that default back.
            get { return _comments ?? GetDefaultOperationComment(); }
            set { _comments = value; }
        }

        public abstract BalanceTypes BalanceType { get; }
        public abstract CashierMovementType MovementType { get; }

        protected abstract string GetDefaultOperationComment();
    }
}
