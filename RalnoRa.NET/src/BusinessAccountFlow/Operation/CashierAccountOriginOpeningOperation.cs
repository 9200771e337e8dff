/*
 * Models the origin side of a transfer opening, always a debit, bound to an earlier opening whose
 * Id it exposes. It has no default account, so its account is either forced from another operation
 * or taken from the record's cashier account.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;

namespace RalnoRa.BusinessAccountFlow.Operation
{
    public class CashierAccountOriginOpeningOperation : CashierAccountOpeningOperation
    {
        private readonly CashierAccountOpeningOperation _originalTransferOpening;

        public CashierAccountOriginOpeningOperation(CashierAccountOperationRecord cashierOperationRecord,
            BusinessAccountGetterByDefaultEntityConfiguration defaultAccountGetter,
            CashierAccountOpeningOperation originalTransferOpening) : base(cashierOperationRecord,
            defaultAccountGetter)
        {
            // Rejects a missing original and also one whose Id is still 0.
            if (originalTransferOpening == null || originalTransferOpening.Id == 0)
            {
                throw new ArgumentException("Origin opening needs an valid original transfer opening", "originalTransferOpening");
            }

            _originalTransferOpening = originalTransferOpening;
        }

        /// <summary>
        /// Read live from the original, so it follows later changes to that opening's Id.
        /// </summary>
        public int OriginalTransferId => _originalTransferOpening.Id;

        public override BalanceTypes BalanceType => BalanceTypes.debit;

        protected override string GetDefaultOperationComment()
        {
            return string.Format("{0} - {1}", Language.Translate(42225), BusinessAccount.Id);
        }

        protected override BusinessAccount GetDefaultBusinessAccount()
        {
            return null;
        }
    }
}
