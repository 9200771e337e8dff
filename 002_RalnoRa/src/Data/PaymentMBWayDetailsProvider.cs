using System;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// The MB WAY payments of the documents (table PaymentMBWayDetails), kept by their Guid with the
    /// gateway's transaction id, so that a later refund can find them by the paid document.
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

        /// <summary>Writes the payment, replacing the row with the same Guid.</summary>
        public bool Save(PaymentMBWayDetail entity)
        {
            return _currentDb.ExecuteCommand(
                @"REPLACE INTO PaymentMBWayDetails
                    (Guid, Type, Number, SerieId, DocumentTypeId, PaymentTypeId, PaymentMechanism, TransactionId, DocumentGuid, Date, PhoneNumber, Amount, BusinessAccountId)
                  VALUES
                    (@p_guid, @p_type, @p_number, @p_serieId, @p_documentTypeId, @p_paymentTypeId, @p_paymentMechanism, @p_transactionId, @p_documentGuid, @p_date, @p_phoneNumber, @p_amount, @p_businessAccountId);",
                _currentDb.CreateParameter("@p_guid", entity.Guid.ToString()),
                _currentDb.CreateParameter("@p_type", entity.Type),
                _currentDb.CreateParameter("@p_number", entity.Number),
                _currentDb.CreateParameter("@p_serieId", entity.SerieId),
                _currentDb.CreateParameter("@p_documentTypeId", entity.DocumentTypeId),
                _currentDb.CreateParameter("@p_paymentTypeId", entity.PaymentTypeId),
                _currentDb.CreateParameter("@p_paymentMechanism", entity.PaymentMechanism),
                _currentDb.CreateParameter("@p_transactionId", entity.TransactionId),
                _currentDb.CreateParameter("@p_documentGuid", entity.DocumentGuid.ToString()),
                _currentDb.CreateParameter("@p_date", entity.Date == DateTime.MinValue ? (object)DBNull.Value : entity.Date),
                _currentDb.CreateParameter("@p_phoneNumber", entity.PhoneNumber),
                _currentDb.CreateParameter("@p_amount", entity.Amount),
                _currentDb.CreateParameter("@p_businessAccountId", entity.BusinessAccountId)) > 0;
        }

        /// <summary>The MB WAY payment of a document, or null when it was not paid that way.</summary>
        public PaymentMBWayDetail GetByDocumentGuid(Guid documentGuid)
        {
            DataRow row = _currentDb.GetDataRow(
                @"SELECT Guid, Type, Number, SerieId, DocumentTypeId, PaymentTypeId, PaymentMechanism, TransactionId, DocumentGuid, Date, PhoneNumber, Amount, BusinessAccountId
                  FROM PaymentMBWayDetails WHERE DocumentGuid = @p_documentGuid;",
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString()));
            if (row == null)
                return null;

            PaymentMBWayDetail payment = new PaymentMBWayDetail();
            payment.Guid = Guid.TryParse(row["Guid"].ToString(), out Guid guid) ? guid : Guid.Empty;
            payment.Type = Convert.ToInt32(row["Type"]);
            payment.Number = Convert.ToInt32(row["Number"]);
            payment.SerieId = Convert.ToInt32(row["SerieId"]);
            payment.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"]);
            payment.PaymentTypeId = Convert.ToInt32(row["PaymentTypeId"]);
            payment.PaymentMechanism = row.IsNull("PaymentMechanism") ? null : row["PaymentMechanism"].ToString();
            payment.TransactionId = row.IsNull("TransactionId") ? null : row["TransactionId"].ToString();
            payment.DocumentGuid = documentGuid;
            if (!row.IsNull("Date"))
                payment.Date = Convert.ToDateTime(row["Date"]);
            payment.PhoneNumber = row.IsNull("PhoneNumber") ? null : row["PhoneNumber"].ToString();
            payment.Amount = Convert.ToDecimal(row["Amount"]);
            payment.BusinessAccountId = Convert.ToInt32(row["BusinessAccountId"]);
            return payment;
        }
    }
}
