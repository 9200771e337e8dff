/*
 * Builds the ledger row for a cash movement made within a sale. The row carries the sales
 * document's guid, number, series, type and entity type, so it can be tied back to that document.
 */
namespace RalnoRa.BusinessAccountFlow.Operation
{
    using System;
    using RalnoRa.Entities;
    using RalnoRa.Utils;

    public static class CashierAccountTransactionInSalesOperationExtension
    {
        /// <summary>
        /// The row sets no Id or OriginalTransferId, is marked manual, and is stamped with the
        /// current time. A missing AccountHeading gives 0 and a missing EntityKeyId gives "0". A
        /// missing payment type or currency makes the payment type id, currency id and rate fall
        /// back to 1. CashierAccountSalesDocument and its DocumentType must be non-null, as they
        /// are read directly.
        /// </summary>
        public static BusinessAccountLedgerBE ToBusinessAccountLedger(this CashierAccountTransactionInSalesOperation cashierTransactionInSalesOperation)
        {
            const int defaultCashierPaymentId = 1;
            return new BusinessAccountLedgerBE
            {
                Amount = cashierTransactionInSalesOperation.Amount,
                BusinessAccountId = cashierTransactionInSalesOperation.BusinessAccount.Id,
                BalanceType = cashierTransactionInSalesOperation.BalanceType,
                MovementType = cashierTransactionInSalesOperation.MovementType,
                Comments = cashierTransactionInSalesOperation.Comments,
                CreationDate = DateTime.Now,
                PaymentDate = DateTime.Now,
                ApplicationSessionDate = cashierTransactionInSalesOperation.ApplicationSessionDate,
                CreatedBy = cashierTransactionInSalesOperation.User.Name.GetHash(Hash.HashType.SHA1),
                Shift = cashierTransactionInSalesOperation.Shift,
                CreationUserId = cashierTransactionInSalesOperation.User.Id,
                Terminal = cashierTransactionInSalesOperation.Terminal.Id,
                AccountHeadingId = cashierTransactionInSalesOperation?.AccountHeading?.Id ?? 0,
                IsManual = true,
                PaymentTypeId = cashierTransactionInSalesOperation?.PaymentTypeBE?.Id ?? defaultCashierPaymentId,
                CurrencyId = cashierTransactionInSalesOperation?.PaymentTypeBE?.Currency()?.Id ?? defaultCashierPaymentId,
                CurrencyRate = cashierTransactionInSalesOperation?.PaymentTypeBE?.Currency()?.EuroConvertionRate ?? defaultCashierPaymentId,
                DocumentGuid = cashierTransactionInSalesOperation.CashierAccountSalesDocument.DocumentGuid,
                DocumentNumber = cashierTransactionInSalesOperation.CashierAccountSalesDocument.DocumentNumber,
                DocumentSerieId = cashierTransactionInSalesOperation.CashierAccountSalesDocument.DocumentSerieId,
                DocumentTypeId = cashierTransactionInSalesOperation.CashierAccountSalesDocument.DocumentType.Id,
                EntityType = cashierTransactionInSalesOperation.CashierAccountSalesDocument.DocumentType.EntityType,
                EntityKeyId = cashierTransactionInSalesOperation.EntityKeyId ?? "0"
            };
        }
    }
}
