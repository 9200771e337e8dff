/*
 * Stores and reads mobile phone payment details for documents in MBWayPaymentDetails. Save writes
 * a whole PaymentMBWayDetail by Guid, and GetByDocumentGuid rebuilds one from the row that matches
 * a document's Guid. Both methods convert Guids to text for their parameters, so rows are compared
 * as strings.
 */
using System;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// The mobile phone payments of documents (table MBWayPaymentDetails), one row per payment,
    /// keyed by its Guid and linked to its document by DocumentGuid.
    /// </summary>
    public class PaymentMBWayDetailsProvider
    {
        private readonly DbUniversal _currentDb;

        public PaymentMBWayDetailsProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public PaymentMBWayDetailsProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Writes the payment, replacing the row it had.
        /// </summary>
        public void Save(PaymentMBWayDetail detail)
        {
            // Deleting by Guid before inserting lets Save handle both new and existing payments
            // with one INSERT. When no row exists yet, the DELETE simply removes nothing.
            _currentDb.ExecuteCommand("DELETE FROM MBWayPaymentDetails WHERE Guid = @p_guid;", _currentDb.CreateParameter("@p_guid", detail.Guid.ToString()));
            // The INSERT writes every field each time, so any value the caller left unset replaces
            // what the row held before.
            _currentDb.ExecuteCommand(@"INSERT INTO MBWayPaymentDetails (Guid, DocumentGuid, Type, Number, SerieId, DocumentTypeId, PaymentTypeId, PaymentMechanism,
                    TransactionId, Date, PhoneNumber, Amount, BusinessAccountId)
                VALUES (@p_guid, @p_documentGuid, @p_type, @p_number, @p_serieId, @p_documentTypeId, @p_paymentTypeId, @p_paymentMechanism,
                    @p_transactionId, @p_date, @p_phoneNumber, @p_amount, @p_businessAccountId);",
                _currentDb.CreateParameter("@p_guid", detail.Guid.ToString()),
                _currentDb.CreateParameter("@p_documentGuid", detail.DocumentGuid.ToString()),
                _currentDb.CreateParameter("@p_type", detail.Type),
                _currentDb.CreateParameter("@p_number", detail.Number),
                _currentDb.CreateParameter("@p_serieId", detail.SerieId),
                _currentDb.CreateParameter("@p_documentTypeId", detail.DocumentTypeId),
                _currentDb.CreateParameter("@p_paymentTypeId", detail.PaymentTypeId),
                _currentDb.CreateParameter("@p_paymentMechanism", detail.PaymentMechanism),
                _currentDb.CreateParameter("@p_transactionId", detail.TransactionId),
                _currentDb.CreateParameter("@p_date", detail.Date),
                _currentDb.CreateParameter("@p_phoneNumber", detail.PhoneNumber),
                _currentDb.CreateParameter("@p_amount", detail.Amount),
                _currentDb.CreateParameter("@p_businessAccountId", detail.BusinessAccountId));
        }

        /// <summary>
        /// The payment of a document, or null when it has none.
        /// </summary>
        public PaymentMBWayDetail GetByDocumentGuid(Guid documentGuid)
        {
            // The lookup is by DocumentGuid, not by the payment's own Guid, and the query has no
            // ORDER BY.
            DataRow row = _currentDb.GetDataRow("SELECT * FROM MBWayPaymentDetails WHERE DocumentGuid = @p_documentGuid;",
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
            // A null row means no payment was found for the document, so the caller gets null.
            if (row == null)
                return null;

            // When a column is NULL, numbers become 0 or 0m and text becomes null. DocumentGuid is
            // taken from the argument rather than the row. Guid.Parse throws when the stored text
            // is not a valid GUID.
            var detail = new PaymentMBWayDetail
            {
                Guid = Guid.Parse(row["Guid"].ToString()),
                DocumentGuid = documentGuid,
                Type = row.IsNull("Type") ? 0 : Convert.ToInt32(row["Type"]),
                Number = row.IsNull("Number") ? 0 : Convert.ToInt32(row["Number"]),
                SerieId = row.IsNull("SerieId") ? 0 : Convert.ToInt32(row["SerieId"]),
                DocumentTypeId = row.IsNull("DocumentTypeId") ? 0 : Convert.ToInt32(row["DocumentTypeId"]),
                PaymentTypeId = row.IsNull("PaymentTypeId") ? 0 : Convert.ToInt32(row["PaymentTypeId"]),
                PaymentMechanism = row.IsNull("PaymentMechanism") ? null : row["PaymentMechanism"].ToString(),
                TransactionId = row.IsNull("TransactionId") ? null : row["TransactionId"].ToString(),
                PhoneNumber = row.IsNull("PhoneNumber") ? null : row["PhoneNumber"].ToString(),
                Amount = row.IsNull("Amount") ? 0m : Convert.ToDecimal(row["Amount"]),
                BusinessAccountId = row.IsNull("BusinessAccountId") ? 0 : Convert.ToInt32(row["BusinessAccountId"])
            };
            // A NULL Date leaves the property as the new object holds it.
            if (!row.IsNull("Date"))
                detail.Date = Convert.ToDateTime(row["Date"]);
            return detail;
        }
    }
}
