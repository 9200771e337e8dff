/*
 * Converts a cashier sales-document operation into a new BusinessAccountLedgerBE through one
 * extension method, copying its amount, session, user, terminal and document identifiers and
 * filling defaults where optional parts are absent.
 */
namespace RalnoRa.BusinessAccountFlow.Operation
{
    using System;
    using RalnoRa.Entities;
    using RalnoRa.Utils;

    /// <summary>
    /// Ledger row for a sales payment. It is not marked manual and carries the sales document's
    /// identifiers.
    /// </summary>
    public static class CashierAccountSalesDocumentOperationExtension
    {
        /// <summary>
        /// Both dates take the local DateTime.Now at the moment of the call, and CreatedBy holds
        /// the SHA1 hash of the user name rather than the name itself. BusinessAccount, User,
        /// Terminal, CashierAccountSalesDocument and its DocumentType are read without null checks,
        /// so each must be set. An absent account heading gives 0, and an absent entity key gives
        /// "0".
        /// </summary>
        public static BusinessAccountLedgerBE ToBusinessAccountLedger(this CashierAccountSalesDocumentOperation salesDocumentOperation)
        {
            // Fallback for three fields at once. With no PaymentTypeBE, PaymentTypeId, CurrencyId
            // and CurrencyRate all become 1. A payment type whose Currency() returns null keeps
            // its own id but gets currency id 1 and rate 1.
            const int defaultCashierPaymentId = 1;
            // No Id is set, so a new one is expected.
            return new BusinessAccountLedgerBE
            {
                Amount = salesDocumentOperation.Amount,
                BusinessAccountId = salesDocumentOperation.BusinessAccount.Id,
                BalanceType = salesDocumentOperation.BalanceType,
                MovementType = salesDocumentOperation.MovementType,
                Comments = salesDocumentOperation.Comments,
                CreationDate = DateTime.Now,
                PaymentDate = DateTime.Now,
                ApplicationSessionDate = salesDocumentOperation.ApplicationSessionDate,
                CreatedBy = salesDocumentOperation.User.Name.GetHash(Hash.HashType.SHA1),
                Shift = salesDocumentOperation.Shift,
                CreationUserId = salesDocumentOperation.User.Id,
                Terminal = salesDocumentOperation.Terminal.Id,
                AccountHeadingId = salesDocumentOperation?.AccountHeading?.Id ?? 0,
                IsManual = false,
                PaymentTypeId = salesDocumentOperation?.PaymentTypeBE?.Id ?? defaultCashierPaymentId,
                CurrencyId = salesDocumentOperation?.PaymentTypeBE?.Currency()?.Id ?? defaultCashierPaymentId,
                CurrencyRate = salesDocumentOperation?.PaymentTypeBE?.Currency()?.EuroConvertionRate ?? defaultCashierPaymentId,
                DocumentGuid = salesDocumentOperation.CashierAccountSalesDocument.DocumentGuid,
                DocumentNumber = salesDocumentOperation.CashierAccountSalesDocument.DocumentNumber,
                DocumentSerieId = salesDocumentOperation.CashierAccountSalesDocument.DocumentSerieId,
                DocumentTypeId = salesDocumentOperation.CashierAccountSalesDocument.DocumentType.Id,
                EntityType = salesDocumentOperation.CashierAccountSalesDocument.DocumentType.EntityType,
                EntityKeyId = salesDocumentOperation.EntityKeyId ?? "0"
            };
        }
    }
}
