/*
 * Reads customer direct debit mandates, and checks for direct-debit bank receipts, through one
 * DbUniversal handle fixed at construction. Get and GetActive add a WHERE clause to the shared
 * SELECT text. They turn each returned row into a CustomerDirectDebit through Fill, which maps
 * NULL columns to null, 0, Inactive or false. DirectDebitExists queries the BankReceipt table
 * instead and needs no mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The customers' direct debit mandates (table CustomerDirectDebit, keyed by EndToEndId) and
    /// the bank receipts issued against them.
    /// </summary>
    public class CustomerDirectDebitProvider
    {
        /// <summary>
        /// Ends in a space so callers can append a WHERE clause straight after it; Fill reads the
        /// columns by these names.
        /// </summary>
        private const string SelectMandates = "SELECT EndToEndId, Description, MandateId, ExtraReference, DateOfSignature, EntityKeyId, BusinessAccountId, EntityBankAccountId, Status, FRSTStatus FROM CustomerDirectDebit ";

        private DbUniversal _currentDb;

        /// <summary>
        /// Takes the handle current at construction, so the provider must be built after
        /// Db.Configure; a later change of Db.CurrentDatabase does not reach it.
        /// </summary>
        public CustomerDirectDebitProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Uses the given handle, so the provider can work on a connection other than the global
        /// one.
        /// </summary>
        public CustomerDirectDebitProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The mandate with this EndToEndId, or null.
        /// </summary>
        public CustomerDirectDebit Get(string endToEndId)
        {
            // A null or empty key returns null without running a query.
            if (string.IsNullOrEmpty(endToEndId))
            {
                return null;
            }
            DataRow row = _currentDb.GetDataRow(SelectMandates + "WHERE EndToEndId = @p_endToEndId", _currentDb.CreateParameter("@p_endToEndId", endToEndId));
            return row == null ? null : Fill(row);
        }

        /// <summary>
        /// The customer's mandates still in force (active or not yet active), leaving out the
        /// cancelled and finished ones.
        /// </summary>
        public List<CustomerDirectDebit> GetActive(string entityKeyId)
        {
            var result = new List<CustomerDirectDebit>();
            // The IN list matches only rows whose Status is Active or Inactive, so a row with a
            // NULL Status is not returned here, although Fill would read it as Inactive. Results
            // come oldest signature first.
            DataTable table = _currentDb.GetDataTable(SelectMandates + "WHERE EntityKeyId = @p_entityKeyId AND Status IN (@p_active, @p_inactive) ORDER BY DateOfSignature",
                _currentDb.CreateParameter("@p_entityKeyId", entityKeyId),
                _currentDb.CreateParameter("@p_active", (int)DirectDebitStatus.Active),
                _currentDb.CreateParameter("@p_inactive", (int)DirectDebitStatus.Inactive));
            foreach (DataRow row in table.Rows)
            {
                result.Add(Fill(row));
            }
            return result;
        }

        /// <summary>
        /// True when a bank receipt by direct debit was already issued for the document.
        /// </summary>
        public bool DirectDebitExists(Guid documentGuid)
        {
            // Counts the document's receipts whose DirectDebitId is neither NULL nor empty. The
            // Guid is passed in its default string form, hex digits with hyphens, so the stored
            // Document values must be in that same form to match.
            object count = _currentDb.ExecuteScalarCommand("SELECT COUNT(*) FROM BankReceipt WHERE Document = @p_document AND IFNULL(DirectDebitId, '') <> ''",
                _currentDb.CreateParameter("@p_document", documentGuid.ToString()));
            return Convert.ToInt32(count) > 0;
        }

        private static CustomerDirectDebit Fill(DataRow row)
        {
            var directDebit = new CustomerDirectDebit();
            directDebit.EndToEndId = row["EndToEndId"].ToString();
            directDebit.Description = row.IsNull("Description") ? null : row["Description"].ToString();
            directDebit.MandateId = row.IsNull("MandateId") ? null : row["MandateId"].ToString();
            directDebit.ExtraReference = row.IsNull("ExtraReference") ? null : row["ExtraReference"].ToString();
            if (!row.IsNull("DateOfSignature"))
            {
                directDebit.DateOfSignature = Convert.ToDateTime(row["DateOfSignature"]);
            }
            directDebit.EntityKeyId = row.IsNull("EntityKeyId") ? null : row["EntityKeyId"].ToString();
            // Missing account links become 0 rather than null.
            directDebit.BusinessAccountId = row.IsNull("BusinessAccountId") ? 0 : Convert.ToInt32(row["BusinessAccountId"]);
            directDebit.EntityBankAccountId = row.IsNull("EntityBankAccountId") ? 0 : Convert.ToInt32(row["EntityBankAccountId"]);
            // A NULL Status reads as Inactive; any other number is cast to the enum without a
            // range check, so an unknown value survives as its number.
            directDebit.Status = row.IsNull("Status") ? DirectDebitStatus.Inactive : (DirectDebitStatus)Convert.ToInt32(row["Status"]);
            // NULL counts as false; otherwise Convert.ToBoolean decides, so a stored 1 gives true.
            directDebit.FrstStatus = !row.IsNull("FRSTStatus") && Convert.ToBoolean(row["FRSTStatus"]);
            return directDebit;
        }
    }
}
