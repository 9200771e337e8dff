/*
 * Writes wallet payment rows into Guitapaymentdetails through the DbUniversal chosen at
 * construction. Save deletes every row with the payment's Guid and then inserts the payment again,
 * so after a successful call exactly one row carries that Guid.
 */
using System;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// The wallet payments of documents (table Guitapaymentdetails), one row per payment, keyed
    /// by its Guid.
    /// </summary>
    public class GuitaPaymentDetailProvider
    {
        /// <summary>
        /// The database every command of this instance runs on, fixed when the instance is
        /// constructed.
        /// </summary>
        private readonly DbUniversal _currentDb;

        public GuitaPaymentDetailProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public GuitaPaymentDetailProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Writes the payment, replacing the row it had.
        /// </summary>
        public void Save(PaymentGuitaDetail detail)
        {
            // The delete and the insert are separate commands, so if the insert fails the old row
            // is already gone, unless a surrounding transaction is rolled back.
            _currentDb.ExecuteCommand("DELETE FROM Guitapaymentdetails WHERE Guid = @p_guid;", _currentDb.CreateParameter("@p_guid", detail.Guid.ToString()));
            // The three Guid-like values, including TransactionId, are stored as strings.
            _currentDb.ExecuteCommand(@"INSERT INTO Guitapaymentdetails (Guid, DocumentGuid, TransactionId, DocumentNumber, DocumentSerieId, DocumentTypeId, Amount)
                VALUES (@p_guid, @p_documentGuid, @p_transactionId, @p_documentNumber, @p_documentSerieId, @p_documentTypeId, @p_amount);",
                _currentDb.CreateParameter("@p_guid", detail.Guid.ToString()),
                _currentDb.CreateParameter("@p_documentGuid", detail.DocumentGuid.ToString()),
                _currentDb.CreateParameter("@p_transactionId", detail.TransactionId.ToString()),
                _currentDb.CreateParameter("@p_documentNumber", detail.DocumentNumber),
                _currentDb.CreateParameter("@p_documentSerieId", detail.DocumentSerieId),
                _currentDb.CreateParameter("@p_documentTypeId", detail.DocumentTypeId),
                _currentDb.CreateParameter("@p_amount", detail.Amount));
        }
    }
}
