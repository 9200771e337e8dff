/*
 * Converts a cashier opening operation into the session record that opens the cashier and into the
 * ledger row for its amount. The general ToBusinessAccountLedger dispatches on the runtime type to
 * the overload for destination or origin openings. Both overloads build on a shared base and
 * differ only in how OriginalTransferId is set. Unlike the closure and manual builders, the row
 * dates come from the operation's CreationDate rather than the current time, so the session start
 * and the ledger row carry the same timestamp.
 */
namespace RalnoRa.BusinessAccountFlow.Operation
{
    using System;
    using RalnoRa.Entities;
    using RalnoRa.Utils;

    public static class CashierAccountOpeningOperationExtension
    {
        /// <summary>
        /// The opening user is recorded as both salesman and opening salesman; IsSessionOwner is
        /// true only when that user's Id equals the account's AccountOwner.
        /// </summary>
        public static CashierAccountSession ToCashierAccountSession(this CashierAccountOpeningOperation openingCashierAccountOperation)
        {
            return new CashierAccountSession
            {
                StartDate = openingCashierAccountOperation.CreationDate,
                SalesmanId = openingCashierAccountOperation.User.Id,
                CashierAccountId = openingCashierAccountOperation.BusinessAccount.Id,
                OpenSalesmanId = openingCashierAccountOperation.User.Id,
                IsSessionOwner = openingCashierAccountOperation.BusinessAccount.AccountOwner == openingCashierAccountOperation.User.Id
            };
        }

        public static BusinessAccountLedgerBE ToBusinessAccountLedger(this CashierAccountOpeningOperation openingCashierAccountOperation)
        {
            // Each arm calls the more specific overload, chosen at compile time from the pattern
            // variable's type, so this does not recurse; any other subclass throws
            // NotSupportedException.
            return openingCashierAccountOperation switch
            {
                CashierAccountDestinationOpeningOperation cashierAccountDestinationOpening => cashierAccountDestinationOpening.ToBusinessAccountLedger(),
                CashierAccountOriginOpeningOperation cashierAccountOriginOpening => cashierAccountOriginOpening.ToBusinessAccountLedger(),
                _ => throw new NotSupportedException(),
            };
        }

        public static BusinessAccountLedgerBE ToBusinessAccountLedger(this CashierAccountDestinationOpeningOperation openingCashierAccountOperation)
        {
            BusinessAccountLedgerBE businessAccountLedgerBE = GetEssencialBusinessAccountLedger(openingCashierAccountOperation);
            // A destination opening is linked to its origin by using its own Id as
            // OriginalTransferId; without an OriginOpeningOperation the value is 0.
            businessAccountLedgerBE.OriginalTransferId = openingCashierAccountOperation.OriginOpeningOperation != null
                ? openingCashierAccountOperation.Id
                : 0;
            return businessAccountLedgerBE;
        }

        public static BusinessAccountLedgerBE ToBusinessAccountLedger(this CashierAccountOriginOpeningOperation openingCashierAccountOperation)
        {
            BusinessAccountLedgerBE businessAccountLedgerBE = GetEssencialBusinessAccountLedger(openingCashierAccountOperation);
            // An origin opening keeps the OriginalTransferId it already carries.
            businessAccountLedgerBE.OriginalTransferId = openingCashierAccountOperation.OriginalTransferId;
            return businessAccountLedgerBE;
        }

        /// <summary>
        /// Base row: Id, account, balance side, movement and comments come straight from the
        /// operation. A missing payment type or currency makes the payment type id, currency id and
        /// rate fall back to 1.
        /// </summary>
        private static BusinessAccountLedgerBE GetEssencialBusinessAccountLedger(CashierAccountOpeningOperation openingCashierAccountOperation)
        {
            const int defaultCashierPaymentId = 1;
            return new BusinessAccountLedgerBE
            {
                Id = openingCashierAccountOperation.Id,
                Amount = openingCashierAccountOperation.Amount,
                BusinessAccountId = openingCashierAccountOperation.BusinessAccount.Id,
                BalanceType = openingCashierAccountOperation.BalanceType,
                MovementType = openingCashierAccountOperation.MovementType,
                Comments = openingCashierAccountOperation.Comments,
                CreationDate = openingCashierAccountOperation.CreationDate,
                PaymentDate = openingCashierAccountOperation.CreationDate,
                ApplicationSessionDate = openingCashierAccountOperation.ApplicationSessionDate,
                CreatedBy = openingCashierAccountOperation.User.Name.GetHash(Hash.HashType.SHA1),
                Shift = openingCashierAccountOperation.Shift,
                CreationUserId = openingCashierAccountOperation.User.Id,
                Terminal = openingCashierAccountOperation.Terminal.Id,
                PaymentTypeId = openingCashierAccountOperation?.PaymentTypeBE?.Id ?? defaultCashierPaymentId,
                CurrencyId = openingCashierAccountOperation?.PaymentTypeBE?.Currency()?.Id ?? defaultCashierPaymentId,
                CurrencyRate = openingCashierAccountOperation?.PaymentTypeBE?.Currency()?.EuroConvertionRate ?? defaultCashierPaymentId
            };
        }
    }
}
