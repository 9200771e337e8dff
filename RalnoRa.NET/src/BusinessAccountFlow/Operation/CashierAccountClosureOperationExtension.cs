/*
 * Builds the two ledger rows for a cashier closure: one for the account being closed and one for
 * the cashier account that receives the amount. Both rows carry the same amount, movement type,
 * session date, shift, user, terminal and document currency, and are stamped with the current
 * time. Both store the closure's Id as OriginalTransferId so they can be matched. The destination
 * row takes the inverse balance type, so the amount leaves one account and enters the other.
 */
namespace RalnoRa.BusinessAccountFlow.Operation
{
    using System;
    using RalnoRa.Entities;
    using RalnoRa.Utils;
    using RalnoRa.Utils.Localization;

    public static class CashierAccountClosureOperationExtension
    {
        /// <summary>
        /// Row for the source account: its Id and OriginalTransferId are both the closure's Id, and
        /// the closure's own balance type and comments are kept. User, Terminal, BusinessAccount
        /// and DocumentCurrency are read without checks, so each must be set.
        /// </summary>
        public static BusinessAccountLedgerBE GetCurrentBusinessAccountLedger(this CashierAccountClosureOperation cashierClosureOperation)
        {
            return new BusinessAccountLedgerBE
            {
                Id = cashierClosureOperation.Id,
                OriginalTransferId = cashierClosureOperation.Id,
                Amount = cashierClosureOperation.Amount,
                BusinessAccountId = cashierClosureOperation.BusinessAccount.Id,
                BalanceType = cashierClosureOperation.BalanceType,
                MovementType = cashierClosureOperation.MovementType,
                Comments = cashierClosureOperation.Comments,
                CreationDate = DateTime.Now,
                PaymentDate = DateTime.Now,
                ApplicationSessionDate = cashierClosureOperation.ApplicationSessionDate,
                CreatedBy = cashierClosureOperation.User.Name.GetHash(Hash.HashType.SHA1),
                Shift = cashierClosureOperation.Shift,
                CreationUserId = cashierClosureOperation.User.Id,
                Terminal = cashierClosureOperation.Terminal.Id,
                CurrencyId = cashierClosureOperation.DocumentCurrency.Id,
                CurrencyRate = cashierClosureOperation.DocumentCurrency.EuroConvertionRate,
            };
        }

        /// <summary>
        /// Row for DestinationCashierAccount. Unlike the source row it sets no Id, and its comment
        /// is a translated label followed by the source account's Id.
        /// </summary>
        public static BusinessAccountLedgerBE GetDestinationBusinessAccountLedger(this CashierAccountClosureOperation cashierClosureOperation)
        {
            // Used as PaymentTypeId when the closure has no PaymentTypeBE.
            const int defaultCashierPaymentId = 1;
            return new BusinessAccountLedgerBE
            {
                OriginalTransferId = cashierClosureOperation.Id,
                Amount = cashierClosureOperation.Amount,
                BusinessAccountId = cashierClosureOperation.DestinationCashierAccount.Id,
                BalanceType = cashierClosureOperation.BalanceType.GetInverse(),
                MovementType = cashierClosureOperation.MovementType,
                Comments = $"{Language.Translate(42228)} - {cashierClosureOperation.BusinessAccount.Id}",
                CreationDate = DateTime.Now,
                PaymentDate = DateTime.Now,
                ApplicationSessionDate = cashierClosureOperation.ApplicationSessionDate,
                CreatedBy = cashierClosureOperation.User.Name.GetHash(Hash.HashType.SHA1),
                Shift = cashierClosureOperation.Shift,
                CreationUserId = cashierClosureOperation.User.Id,
                Terminal = cashierClosureOperation.Terminal.Id,
                PaymentTypeId = cashierClosureOperation.PaymentTypeBE?.Id ?? defaultCashierPaymentId,
                CurrencyId = cashierClosureOperation.DocumentCurrency.Id,
                CurrencyRate = cashierClosureOperation.DocumentCurrency.EuroConvertionRate,
            };
        }
    }
}
