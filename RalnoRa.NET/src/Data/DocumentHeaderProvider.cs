/*
 * Reads, filters, inserts and updates document headers in DocumentsHeaders or in one of the tables
 * of the same shape listed in AllowedTables. Every table name a caller passes goes through Table,
 * which falls back to DocumentsHeaders and refuses any name outside the list, because the name is
 * joined into the SQL text. Rows become headers through DataRowMapper.Fill. Writes use Columns cut
 * down to the columns the target table actually has, so a table that lacks some of them still
 * takes the insert. Selection criteria become a WHERE clause of literal values built by
 * GetConditions, AddRange and Quote, and after an insert the Id is read back by Guid.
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
    /// Document headers. They live in DocumentsHeaders unless a table of the same shape is named
    /// (DocHeadersCanceled, SuspendedDocumentsHeaders, the history table).
    /// </summary>
    public class DocumentHeaderProvider
    {
        /// <summary>
        /// Used when no table is named; Update and the date-range GetAllHeaders always use it.
        /// </summary>
        private const string DefaultTable = "DocumentsHeaders";

        /// <summary>
        /// Header columns written by Insert and Update; the Id is given by the database.
        /// </summary>
        private static readonly string[] Columns =
        {
            "ATCUD", "ATDocCodeId", "AdvancementAmount", "CarrierDescription", "CashierFlow", "CheckSum", "CheckingAccountFlow", "ClientVat", "CloseDate",
            "CloseUserId", "Closed", "CreationDate", "CreationUserId", "CurrencyId", "CurrencyRate", "Deleted",
            "Discount", "DiscountPercent1", "DiscountPercent2", "DiscountPercent3", "DiscountValue", "DocReference",
            "DocumentCopy", "DocumentKeyId", "DocumentTypeId", "DueDate", "DueValue", "EmissionReason", "EntityAddress", "EntityAddressId", "EntityCity",
            "EntityCountry", "EntityDescription", "EntityKeyId", "EntityPostalCode", "EntityState", "EntityVat", "ExtraDocReference", "Guid",
            "HasTaxIncludedPrices", "HoldingTaxValue", "IdShop", "InvoiceType", "LineDiscountAmount", "LoadPlaceDate",
            "LoadPlaceDescription", "NumDocCX", "Number", "NumberCopies", "NumberPersons", "Obs", "OsDate",
            "PaidAmount", "PaymentDivisionDiscount", "PaymentModeId", "PaymentType", "Points", "PublicRelationsId",
            "QeroDiscountAmount", "RoundValue", "SaleZoneAreaObjectId", "SerieId", "Session", "Shift",
            "SignatureHashPT", "SignatureStampPT", "SignatureVersionPT", "StatusReason", "SubTotalReference",
            "TaxRegionId", "Terminal", "Total", "TotalCustomers", "TotalDiscounts", "TotalHoldingTaxes", "TotalIncome",
            "TotalNetAmount", "TotalServiceTax", "TotalTaxAmount", "TotalTaxes", "UnloadPlaceDate",
            "UnloadPlaceDescription"
        };

        /// <summary>
        /// The names are lower case because Table lowers the caller's name before comparing, so any
        /// casing passes, and the name is then used exactly as given.
        /// </summary>
        private static readonly string[] AllowedTables = { "documentsheaders", "docheaderscanceled", "suspendeddocumentsheaders", "documentsheadershistory" };

        private readonly DbUniversal _currentDb;

        public DocumentHeaderProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public DocumentHeaderProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public DocumentHeaderBE Get(int id, string table)
        {
            // Null when no row has this Id.
            var row = _currentDb.GetDataRow("SELECT * FROM " + Table(table) + " WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", id));
            return row == null ? null : GetFromDataRow(row, false);
        }

        public DocumentHeaderBE Get(Guid guid, string table)
        {
            // The Guid is matched in its string form; null when no row has it.
            var row = _currentDb.GetDataRow("SELECT * FROM " + Table(table) + " WHERE Guid = @p_guid;", _currentDb.CreateParameter("@p_guid", guid.ToString()));
            return row == null ? null : GetFromDataRow(row, false);
        }

        /// <summary>
        /// The headers closed between the two dates (whole days), oldest first.
        /// </summary>
        public List<DocumentHeaderBE> GetAllHeaders(DateTime initialDate, DateTime finalDate)
        {
            // Whole days come from the next day's midnight used as an exclusive upper bound. From
            // 1 March to 3 March gives CloseDate >= 1 March 00:00 and < 4 March 00:00, so all of 3
            // March is included. Headers with a NULL CloseDate never match.
            var table = _currentDb.GetDataTable("SELECT * FROM " + DefaultTable + " WHERE CloseDate >= @p_initial AND CloseDate < @p_final ORDER BY CloseDate, Id;",
                _currentDb.CreateParameter("@p_initial", initialDate.Date),
                _currentDb.CreateParameter("@p_final", finalDate.Date.AddDays(1)));
            return table.Rows.Cast<DataRow>().Select(x => GetFromDataRow(x, false)).ToList();
        }

        /// <summary>
        /// The headers that match the criteria, from the named table or the default one, in
        /// document order.
        /// </summary>
        public List<DocumentHeaderBE> GetAllHeaders(DocumentSelectionCriteria criteria, string table)
        {
            // GetConditions already begins with a space. When there are no criteria, no WHERE is
            // added and every row of the table is returned.
            var table_ = _currentDb.GetDataTable("SELECT * FROM " + Table(table) + " " + (GetConditions(criteria) ?? string.Empty) + " ORDER BY DocumentTypeId, SerieId, Number;");
            return table_.Rows.Cast<DataRow>().Select(x => GetFromDataRow(x, false)).ToList();
        }

        /// <summary>
        /// The WHERE clause for the criteria, or null when none is set. Numbers and dates are
        /// written as literals and texts quoted with their quotes doubled, as the bodies' clause
        /// of the SQLite access does.
        /// </summary>
        public string GetConditions(DocumentSelectionCriteria criteria)
        {
            if (criteria == null)
                return null;
            var conditions = new List<string>();
            // Guid.Empty means "no document chosen".
            if (criteria.DocGuid != Guid.Empty)
                conditions.Add("Guid = " + Quote(criteria.DocGuid.ToString()));
            if (criteria.TypeId != null)
                conditions.Add("DocumentTypeId = " + criteria.TypeId.Value);
            if (criteria.SeriesId != null)
                conditions.Add("SerieId = " + criteria.SeriesId.Value);
            // With both bounds the condition is an inclusive BETWEEN, with one bound it is >= or
            // <=, and with neither nothing is added.
            AddRange(conditions, "Number", criteria.InitialNumber, criteria.FinalNumber);
            AddRange(conditions, "CreationUserId", criteria.InitialSalesman, criteria.FinalSalesman);
            // Entity keys are compared as text, so "10" falls before "9".
            if (criteria.InitialEntity != null && criteria.FinalEntity != null)
                conditions.Add("EntityKeyId BETWEEN " + Quote(criteria.InitialEntity) + " AND " + Quote(criteria.FinalEntity));
            else if (criteria.InitialEntity != null)
                conditions.Add("EntityKeyId >= " + Quote(criteria.InitialEntity));
            else if (criteria.FinalEntity != null)
                conditions.Add("EntityKeyId <= " + Quote(criteria.FinalEntity));

            // Any DateFilterCriteria other than CreationDate filters on CloseDate.
            string dateColumn = criteria.DateFilterCriteria == DateFilterCriteria.CreationDate ? "CreationDate" : "CloseDate";
            // DATE() drops the time, so both date bounds include their whole day.
            if (criteria.InitialDate != null)
                conditions.Add("DATE(" + dateColumn + ") >= '" + criteria.InitialDate.Value.ToString("yyyy-MM-dd") + "'");
            if (criteria.FinalDate != null)
                conditions.Add("DATE(" + dateColumn + ") <= '" + criteria.FinalDate.Value.ToString("yyyy-MM-dd") + "'");

            // IFNULL lets headers with a NULL invoice type match an empty string in the list. An
            // empty list adds no condition.
            if (criteria.InvoiceTypes != null && criteria.InvoiceTypes.Count > 0)
                conditions.Add("IFNULL(InvoiceType, '') IN (" + string.Join(", ", criteria.InvoiceTypes.Select(Quote)) + ")");

            // All conditions are joined with AND. TypeId 2 with InitialNumber 5 gives " WHERE
            // DocumentTypeId = 2 AND Number >= 5".
            return conditions.Count > 0 ? " WHERE " + string.Join(" AND ", conditions) : null;
        }

        /// <summary>
        /// The header of a row. The header keeps no lines of its own: callers that pass withBodys
        /// read the lines through the document providers.
        /// </summary>
        public DocumentHeaderBE GetFromDataRow(DataRow row, bool withBodys)
        {
            return DataRowMapper.Fill(new DocumentHeaderBE(), row);
        }

        /// <summary>
        /// Inserts the header into DocumentsHeaders with its payment lines (InvoicePaymentDetails).
        /// </summary>
        public void Insert(DocumentHeaderBE header)
        {
            // The header row goes in first, and Insert reads its Id back before the payment lines
            // are written in a separate command.
            Insert(header, DefaultTable);
            new InvoicePaymentDetailProvider(_currentDb).InsertInvoicePaymentDetailsHeadersList(header.InvoicePaymentDetailsList);
        }

        public void Insert(DocumentHeaderBE header, string table)
        {
            var name = Table(table);
            // Each write asks the database about each column in turn.
            var columns = Columns.Where(c => _currentDb.ColumnExists(name, c)).ToList();
            _currentDb.ExecuteCommand(DataRowMapper.InsertSql(name, columns), DataRowMapper.Parameters(_currentDb, header, columns));
            // The Id is found by Guid, so the Guid has to be unique in the table. When no row is
            // found, header.Id keeps its earlier value.
            var id = _currentDb.ExecuteScalarCommand("SELECT Id FROM " + name + " WHERE Guid = @p_guid;", _currentDb.CreateParameter("@p_guid", header.Guid.ToString()));
            if (id != null && id != DBNull.Value)
                header.Id = Convert.ToInt32(id);
        }

        /// <summary>
        /// Updates the header with the same Guid; returns the rows changed.
        /// </summary>
        public int Update(DocumentHeaderBE header)
        {
            // Guid is both the match key and one of the columns set. A header whose Guid is not in
            // the table changes nothing and returns 0.
            var columns = Columns.Where(c => _currentDb.ColumnExists(DefaultTable, c)).ToList();
            return _currentDb.ExecuteCommand(DataRowMapper.UpdateSql(DefaultTable, columns, new[] { "Guid" }), DataRowMapper.Parameters(_currentDb, header, columns));
        }

        private static string Table(string table)
        {
            if (string.IsNullOrEmpty(table))
                return DefaultTable;
            // Any name outside the list throws ArgumentException before the SQL text is built.
            if (!AllowedTables.Contains(table.ToLowerInvariant()))
                throw new ArgumentException("Not a document header table: " + table);
            return table;
        }

        private static void AddRange(List<string> conditions, string column, int? from, int? to)
        {
            if (from != null && to != null)
                conditions.Add(column + " BETWEEN " + from.Value + " AND " + to.Value);
            else if (from != null)
                conditions.Add(column + " >= " + from.Value);
            else if (to != null)
                conditions.Add(column + " <= " + to.Value);
        }

        private static string Quote(string value)
        {
            // Null becomes ''. Backslashes and single quotes are doubled, so O'Neil becomes
            // 'O''Neil' and a\b becomes 'a\\b'.
            return "'" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''") + "'";
        }
    }
}
