/*
 * Writes a document's bank receipt and one status history row inside a single transaction on the
 * DbUniversal given at construction. Save turns optional fields into NULL and runs an insert or an
 * update keyed by the document's Guid string. It then appends a BankReceiptHistory row stamped
 * with the current local date and time. Any exception rolls back both writes, and Save returns
 * false after logging it.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Writes the bank receipts of the documents of one kind (table BankReceipt, keyed by the
    /// document's Guid) and the history of their status (BankReceiptHistory).
    /// </summary>
    public class BankReceiptProvider
    {
        private readonly DbUniversal _currentDb;
        private readonly EDocumentType _documentType;

        public BankReceiptProvider(EDocumentType documentType) : this(documentType, Db.CurrentDatabase)
        {
        }

        public BankReceiptProvider(EDocumentType documentType, DbUniversal context)
        {
            _documentType = documentType;
            _currentDb = context;
        }

        /// <summary>
        /// The kind of the documents whose receipts this provider writes.
        /// </summary>
        public EDocumentType DocumentType
        {
            get { return _documentType; }
        }

        /// <summary>
        /// Inserts or updates the receipt of its document and records the status it moves to in
        /// the history, with the remittance it moved in (empty for none).
        /// </summary>
        public bool Save(BankReceipt receipt, bool isNew, string remittanceGuid)
        {
            string documentGuid = receipt.Document.Guid.ToString();
            // Guid.Empty, a null entity account and an empty DirectDebitId are all stored as NULL,
            // not as empty values.
            object remittance = receipt.Remittance == Guid.Empty ? (object)DBNull.Value : receipt.Remittance.ToString();
            object entityBankAccount = receipt.EntityBankAccount == null ? (object)DBNull.Value : receipt.EntityBankAccount.Id;
            object directDebitId = string.IsNullOrEmpty(receipt.DirectDebitId) ? (object)DBNull.Value : receipt.DirectDebitId;

            try
            {
                // The receipt row and the history row commit together; if either command throws,
                // the rollback below undoes both.
                _currentDb.StartTransaction();

                // The update is keyed on Document, so that column never changes. isNew must match
                // whether the row exists: updating a missing receipt changes no rows, yet the
                // history row is still written and committed.
                string sql = isNew
                    ? "INSERT INTO BankReceipt (Document, Remittance, Status, BankAccount, EntityBankAccount, DirectDebitId) VALUES (@p_document, @p_remittance, @p_status, @p_bankAccount, @p_entityBankAccount, @p_directDebitId)"
                    : "UPDATE BankReceipt SET Remittance = @p_remittance, Status = @p_status, BankAccount = @p_bankAccount, EntityBankAccount = @p_entityBankAccount, DirectDebitId = @p_directDebitId WHERE Document = @p_document";
                _currentDb.ExecuteCommand(sql,
                    _currentDb.CreateParameter("@p_document", documentGuid),
                    _currentDb.CreateParameter("@p_remittance", remittance),
                    _currentDb.CreateParameter("@p_status", (int)receipt.Status),
                    _currentDb.CreateParameter("@p_bankAccount", receipt.BankAccount),
                    _currentDb.CreateParameter("@p_entityBankAccount", entityBankAccount),
                    _currentDb.CreateParameter("@p_directDebitId", directDebitId));

                // One timestamp feeds both the date column and the time text, so the two always
                // agree.
                DateTime now = DateTime.Now;
                // Status holds the receipt's current status. NewStatus repeats that status for a
                // new receipt and takes receipt.NewStatus for an update.
                _currentDb.ExecuteCommand("INSERT INTO BankReceiptHistory (Guid, MovimentationDate, MovimentationHour, Status, NewStatus, RemittanceGuid) VALUES (@p_guid, @p_date, @p_hour, @p_status, @p_newStatus, @p_remittanceGuid)",
                    _currentDb.CreateParameter("@p_guid", documentGuid),
                    _currentDb.CreateParameter("@p_date", now.Date),
                    _currentDb.CreateParameter("@p_hour", now.ToString("HH:mm:ss")),
                    _currentDb.CreateParameter("@p_status", (int)receipt.Status),
                    _currentDb.CreateParameter("@p_newStatus", (int)(isNew ? receipt.Status : receipt.NewStatus)),
                    _currentDb.CreateParameter("@p_remittanceGuid", string.IsNullOrEmpty(remittanceGuid) ? (object)DBNull.Value : remittanceGuid));

                _currentDb.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                // Runs for any failure, including one thrown by StartTransaction itself. The
                // caller sees only false, and the exception goes to the log.
                _currentDb.RollbackTransaction();
                Log.Write(ex);
                return false;
            }
        }
    }
}
