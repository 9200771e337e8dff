/*
 * Turns a manual cashier operation into ledger rows: one for the operation's own account and, when
 * an extra account is involved, a mirror row for that account. Both rows start from the shared
 * base built by GetEssencialBusinessAccountLedger, which marks them manual, and then get their own
 * account, balance side and comment. The operation's Id links the pair through OriginalTransferId,
 * and the extra row takes the inverse balance type.
 */
namespace RalnoRa.BusinessAccountFlow.Operation
{
    using System;
    using RalnoRa.Entities;
    using RalnoRa.Utils;
    using RalnoRa.Utils.Localization;

    public static class CashierAccountManualOperationExtension
    {
        /// <summary>
        /// Row for the operation's own account, with the operation's Id as the row Id.
        /// </summary>
        public static BusinessAccountLedgerBE GetCurrentBusinessAccountLedger(this CashierAccountManualOperation manualCashierAccountOperation)
        {
            BusinessAccountLedgerBE businessAccountLedger = GetEssencialBusinessAccountLedger(manualCashierAccountOperation);
            businessAccountLedger.Id = manualCashierAccountOperation.Id;
            businessAccountLedger.BusinessAccountId = manualCashierAccountOperation.BusinessAccount.Id;
            businessAccountLedger.BalanceType = manualCashierAccountOperation.BalanceType;
            businessAccountLedger.Comments = manualCashierAccountOperation.Comments;
            // The operation Id is stored only when an ExtraBusinessAccount exists, so the row
            // points at its counterpart; a lone manual movement gets 0.
            businessAccountLedger.OriginalTransferId = manualCashierAccountOperation.ExtraBusinessAccount != null
                ? manualCashierAccountOperation.Id
                : 0;
            return businessAccountLedger;
        }

        /// <summary>
        /// Mirror row for ExtraBusinessAccount, which must be non-null because it is read directly;
        /// this row sets no Id.
        /// </summary>
        public static BusinessAccountLedgerBE GetExtraBusinessAccountLedger(this CashierAccountManualOperation manualCashierAccountOperation)
        {
            // Picks the translation key for the comment from the movement type; any type other
            // than Inlet, Outlet or Depletion throws InvalidOperationException before a row is
            // built.
            int transferTypeByManualOperationType = manualCashierAccountOperation.MovementType switch
            {
                CashierMovementType.Inlet => 46635,
                CashierMovementType.Outlet => 46636,
                CashierMovementType.Depletion => 46634,
                _ => throw new InvalidOperationException()
            };
            BusinessAccountLedgerBE businessAccountLedger = GetEssencialBusinessAccountLedger(manualCashierAccountOperation);
            businessAccountLedger.BusinessAccountId = manualCashierAccountOperation.ExtraBusinessAccount.Id;
            businessAccountLedger.BalanceType = manualCashierAccountOperation.BalanceType.GetInverse();
            // The comment is the translated label followed by the source account's Id.
            businessAccountLedger.Comments = $"{Language.Translate(transferTypeByManualOperationType)} - {manualCashierAccountOperation.BusinessAccount.Id}";
            businessAccountLedger.OriginalTransferId = manualCashierAccountOperation.Id;
            return businessAccountLedger;
        }

        /// <summary>
        /// Fields shared by both rows, with creation and payment dates set to the current time. A
        /// missing AccountHeading or AccountCategory gives 0. A missing PaymentTypeBE, or a payment
        /// type whose Currency() is null, makes the payment type id, currency id and currency rate
        /// all fall back to 1.
        /// </summary>
        private static BusinessAccountLedgerBE GetEssencialBusinessAccountLedger(CashierAccountManualOperation manualCashierAccountOperation)
        {
            const int defaultPaymentId = 1;
            return new BusinessAccountLedgerBE
            {
                Amount = manualCashierAccountOperation.Amount,
                MovementType = manualCashierAccountOperation.MovementType,
                CreationDate = DateTime.Now,
                PaymentDate = DateTime.Now,
                ApplicationSessionDate = manualCashierAccountOperation.ApplicationSessionDate,
                CreatedBy = manualCashierAccountOperation.User.Name.GetHash(Hash.HashType.SHA1),
                Shift = manualCashierAccountOperation.Shift,
                CreationUserId = manualCashierAccountOperation.User.Id,
                Terminal = manualCashierAccountOperation.Terminal.Id,
                AccountHeadingId = manualCashierAccountOperation?.AccountHeading?.Id ?? 0,
                AccountCategoryId = manualCashierAccountOperation?.AccountCategory?.Id ?? 0,
                DocReferences = Language.Translate(34334),
                IsManual = true,
                PaymentTypeId = manualCashierAccountOperation?.PaymentTypeBE?.Id ?? defaultPaymentId,
                CurrencyId = manualCashierAccountOperation?.PaymentTypeBE?.Currency()?.Id ?? defaultPaymentId,
                CurrencyRate = manualCashierAccountOperation?.PaymentTypeBE?.Currency()?.EuroConvertionRate ?? defaultPaymentId
            };
        }
    }
}
