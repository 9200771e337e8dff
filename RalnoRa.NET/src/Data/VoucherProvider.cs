/*
 * Reads and writes the Voucher table. Get looks a voucher up by its own Guid, and Exists by the
 * issuing document's Guid. Save and UpdateFromDocGuid write the Columns list through
 * DataRowMapper. SetVoid and UpdateSpentValueFromDetails each change one column, and the latter
 * recomputes the spent amount from VoucherPaymentDetail.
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
    /// Vouchers issued by documents (table Voucher); what was spent of them comes from
    /// VoucherPaymentDetail.
    /// </summary>
    public class VoucherProvider
    {
        /// <summary>
        /// These are the columns written on save, with Guid as the key of an update.
        /// UpdateFromDocGuid drops Guid and keys on DocGuid instead.
        /// </summary>
        private static readonly string[] Columns =
        {
            "Guid", "DocGuid", "DocTypeId", "DocSerieId", "DocNumber", "CreationDate", "UsageDate", "ExpirationDate",
            "TotalValue", "SpentValue", "CurrencyId", "CurrencyRate", "Deleted"
        };

        private readonly DbUniversal _currentDb;

        public VoucherProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public VoucherProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public Voucher Get(Guid guid)
        {
            var row = _currentDb.GetDataRow("SELECT * FROM Voucher WHERE Guid = @p_guid;", _currentDb.CreateParameter("@p_guid", guid.ToString()));
            return row == null ? null : DataRowMapper.Fill(new Voucher(), row);
        }

        /// <summary>
        /// True when the document with this Guid has issued a voucher.
        /// </summary>
        public bool Exists(Guid docGuid)
        {
            // Counts the matching rows, so the result is true for one or more vouchers of the
            // document.
            return Convert.ToInt32(_currentDb.ExecuteScalarCommand("SELECT COUNT(*) FROM Voucher WHERE DocGuid = @p_docGuid;",
                _currentDb.CreateParameter("@p_docGuid", docGuid.ToString()))) > 0;
        }

        /// <summary>
        /// This overload always treats the voucher as new, so it inserts.
        /// </summary>
        public void Save(Voucher voucher)
        {
            Save(voucher, true);
        }

        public void Save(Voucher voucher, bool isNew)
        {
            var parameters = DataRowMapper.Parameters(_currentDb, voucher, Columns);
            var sql = isNew ? DataRowMapper.InsertSql("Voucher", Columns) : DataRowMapper.UpdateSql("Voucher", Columns, new[] { "Guid" });
            _currentDb.ExecuteCommand(sql, parameters);
            // IsNew is cleared once the command runs, whether or not it changed a row.
            voucher.IsNew = false;
        }

        /// <summary>
        /// Updates the voucher issued by the voucher's document (DocGuid), whatever its own Guid.
        /// </summary>
        public void UpdateFromDocGuid(Voucher voucher)
        {
            // Guid is left out entirely. DocGuid stays among the parameters for the WHERE but is
            // left out of the SET list, so the matched row keeps both its DocGuid and its Guid.
            var columns = Columns.Where(c => c != "Guid").ToList();
            var parameters = DataRowMapper.Parameters(_currentDb, voucher, columns);
            _currentDb.ExecuteCommand("UPDATE Voucher SET " + string.Join(", ", columns.Where(c => c != "DocGuid").Select(c => c + " = @p_" + c)) + " WHERE DocGuid = @p_DocGuid;", parameters);
        }

        public void SetVoid(Guid guid)
        {
            _currentDb.ExecuteCommand("UPDATE Voucher SET Deleted = 1 WHERE Guid = @p_guid;", _currentDb.CreateParameter("@p_guid", guid.ToString()));
        }

        /// <summary>
        /// SpentValue becomes the sum of the payments made with the voucher.
        /// </summary>
        public void UpdateSpentValueFromDetails(Voucher voucher)
        {
            var guid = _currentDb.CreateParameter("@p_guid", voucher.Guid.ToString());
            // IFNULL gives 0 when the voucher has no payments, since Convert.ToDecimal cannot
            // convert a null result. The total is also written back to the voucher that was passed
            // in.
            voucher.SpentValue = Convert.ToDecimal(_currentDb.ExecuteScalarCommand("SELECT IFNULL(SUM(Amount), 0) FROM VoucherPaymentDetail WHERE VoucherGuid = @p_guid;", guid));
            _currentDb.ExecuteCommand("UPDATE Voucher SET SpentValue = @p_spent WHERE Guid = @p_guid;",
                _currentDb.CreateParameter("@p_spent", voucher.SpentValue), _currentDb.CreateParameter("@p_guid", voucher.Guid.ToString()));
        }
    }
}
