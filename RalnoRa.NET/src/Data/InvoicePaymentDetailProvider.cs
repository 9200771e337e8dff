/*
 * Reads, deletes and inserts the payment rows of one document in InvoicePaymentDetails, using the
 * DbUniversal chosen at construction (Db.CurrentDatabase unless a context is given). A document is
 * matched by number, series id and document type id together, in both reads and deletes. Inserts
 * build one INSERT from the fixed column list, filtered against the table, and run it once per
 * payment line.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// How a document was paid: one row per payment type and amount (table
    /// InvoicePaymentDetails), keyed by the document's type, series and number.
    /// </summary>
    public class InvoicePaymentDetailProvider
    {
        /// <summary>
        /// Candidate insert columns; InsertInvoicePaymentDetailsHeadersList keeps only those that
        /// ColumnExists accepts for InvoicePaymentDetails, so a listed column the table lacks is
        /// left out of the statement. Id is not listed.
        /// </summary>
        private static readonly string[] Columns =
        {
            "InvoiceNumber", "SerieId", "DocumentTypeId", "CurrencyId", "CurrencyRate", "PaymentTypeId", "Total", "PaymentMechanism", "IsChange", "ChildGuid"
        };

        private readonly DbUniversal _currentDb;

        public InvoicePaymentDetailProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public InvoicePaymentDetailProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<InvoicePaymentDetailsBE> GetAllForDocument(int number, int serieId, int documentTypeId)
        {
            // All three key values must match; ORDER BY Id gives callers a stable row order.
            var table = _currentDb.GetDataTable("SELECT * FROM InvoicePaymentDetails WHERE InvoiceNumber = @p_number AND SerieId = @p_serieId AND DocumentTypeId = @p_typeId ORDER BY Id;",
                _currentDb.CreateParameter("@p_number", number),
                _currentDb.CreateParameter("@p_serieId", serieId),
                _currentDb.CreateParameter("@p_typeId", documentTypeId));
            return DataRowMapper.FillAll<InvoicePaymentDetailsBE>(table);
        }

        /// <summary>
        /// The key comes from the header's Number, SerieId and DocumentTypeId, so every payment row
        /// of that document is removed at once.
        /// </summary>
        public void DeleteAllForDocument(DocumentHeaderBE header)
        {
            _currentDb.ExecuteCommand("DELETE FROM InvoicePaymentDetails WHERE InvoiceNumber = @p_number AND SerieId = @p_serieId AND DocumentTypeId = @p_typeId;",
                _currentDb.CreateParameter("@p_number", header.Number),
                _currentDb.CreateParameter("@p_serieId", header.SerieId),
                _currentDb.CreateParameter("@p_typeId", header.DocumentTypeId));
        }

        /// <summary>
        /// Stores the payment lines of a document; each line already carries the document's
        /// type, series and number.
        /// </summary>
        public void InsertInvoicePaymentDetailsHeadersList(List<InvoicePaymentDetailsBE> details)
        {
            // A null or empty list returns before any column check or SQL is run.
            if (details == null || details.Count == 0)
                return;
            // The column filter and the SQL are built once per call; Parameters gets the same
            // column list, so parameter names match the statement for every detail.
            var columns = Columns.Where(c => _currentDb.ColumnExists("InvoicePaymentDetails", c)).ToList();
            var sql = DataRowMapper.InsertSql("InvoicePaymentDetails", columns);
            // One INSERT is executed per detail, in list order.
            foreach (var detail in details)
                _currentDb.ExecuteCommand(sql, DataRowMapper.Parameters(_currentDb, detail, columns));
        }
    }
}
