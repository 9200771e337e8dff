/*
 * Reads, writes and sums the cash and bank account movements on the DbUniversal given at
 * construction. Rows are mapped to and from BusinessAccountLedgerBE through DataRowMapper. Save
 * writes only those names in Columns that the table actually has. Balances are sums of a signed
 * amount in which BalanceType 2 adds and 1 subtracts. The session totals narrow that sum to one
 * cashier account, the session's time span and a set of movement types.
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
    /// Movements of cash and bank accounts (table BusinessAccountLedger). A credit adds to the
    /// account, a debit takes from it.
    /// </summary>
    public class BusinessAccountLedgerProvider : IEntityProvider<BusinessAccountLedgerBE>
    {
        /// <summary>
        /// Columns written on save, without Id. Save keeps only those that ColumnExists finds, so a
        /// table that lacks some of them still accepts the write.
        /// </summary>
        private static readonly string[] Columns =
        {
            "Amount", "BalanceType", "BusinessAccountId", "CreationDate", "CurrencyId", "CurrencyRate", "DocumentNumber", "DocumentSerieId",
            "DocumentTypeId", "EntityKeyId", "IsPending", "PaymentDate", "CreatedBy", "DocumentGuid", "PaymentTypeId", "MovementType",
            "Comments", "Terminal", "Shift", "CreationUserId", "EntityType", "IsManual", "AccountHeadingId", "AccountCategoryId",
            "ApplicationSessionDate", "OriginalTransferId", "DocReferences"
        };

        /// <summary>
        /// BalanceType 2 (credit) counts as positive, 1 (debit) as negative and any other value as
        /// zero. Credits of 100 and 30 with a debit of 50 sum to 80.
        /// </summary>
        private const string SignedAmount = "CASE WHEN BalanceType = 2 THEN Amount WHEN BalanceType = 1 THEN -Amount ELSE 0 END";

        private readonly DbUniversal _currentDb;

        public BusinessAccountLedgerProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public BusinessAccountLedgerProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public BusinessAccountLedgerBE Get(int id)
        {
            var row = _currentDb.GetDataRow("SELECT * FROM BusinessAccountLedger WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", id));
            return row == null ? null : DataRowMapper.Fill(new BusinessAccountLedgerBE(), row);
        }

        public BusinessAccountLedgerBE Get(string id)
        {
            int value;
            // A non-numeric id gives null, the same result as a missing row.
            return int.TryParse(id, out value) ? Get(value) : null;
        }

        public List<BusinessAccountLedgerBE> GetAll()
        {
            return DataRowMapper.FillAll<BusinessAccountLedgerBE>(_currentDb.GetDataTable("SELECT * FROM BusinessAccountLedger ORDER BY Id;"));
        }

        /// <summary>
        /// A movement with Id 0 is new; its Id is read back after the insert.
        /// </summary>
        public bool Save(BusinessAccountLedgerBE ledger)
        {
            return Save(ledger, ledger.Id == 0);
        }

        public bool Save(BusinessAccountLedgerBE ledger, bool isNew)
        {
            // Checked on every save. The same filtered list goes to the SQL builder and to the
            // parameter builder, so they name the same columns.
            var columns = Columns.Where(c => _currentDb.ColumnExists("BusinessAccountLedger", c)).ToList();
            if (isNew)
            {
                _currentDb.ExecuteCommand(DataRowMapper.InsertSql("BusinessAccountLedger", columns), DataRowMapper.Parameters(_currentDb, ledger, columns));
                // The new Id is read after the insert as the highest Id for the same business
                // account, using a separate query.
                ledger.Id = Convert.ToInt32(_currentDb.ExecuteScalarCommand("SELECT MAX(Id) FROM BusinessAccountLedger WHERE BusinessAccountId = @p_accountId;",
                    _currentDb.CreateParameter("@p_accountId", ledger.BusinessAccountId)));
                return true;
            }
            // Id is added so that the parameters include the value for the WHERE Id clause.
            columns.Add("Id");
            // True only if a row with that Id was updated.
            return _currentDb.ExecuteCommand(DataRowMapper.UpdateSql("BusinessAccountLedger", columns, new[] { "Id" }), DataRowMapper.Parameters(_currentDb, ledger, columns)) > 0;
        }

        public bool Delete(BusinessAccountLedgerBE ledger)
        {
            return _currentDb.ExecuteCommand("DELETE FROM BusinessAccountLedger WHERE Id = @p_id;", _currentDb.CreateParameter("@p_id", ledger.Id)) > 0;
        }

        /// <summary>
        /// Removes the movements a document posted, before it is posted again.
        /// </summary>
        public void DeleteByDocumentGuid(Guid documentGuid)
        {
            _currentDb.ExecuteCommand("DELETE FROM BusinessAccountLedger WHERE DocumentGuid = @p_guid;", _currentDb.CreateParameter("@p_guid", documentGuid.ToString()));
        }

        public decimal GetTotalBalanceOfAccount(int businessAccountId)
        {
            return Sum("BusinessAccountId = @p_accountId", _currentDb.CreateParameter("@p_accountId", businessAccountId));
        }

        /// <summary>
        /// What the sales of the session put in the cashier account.
        /// </summary>
        public decimal GetTotalSalesFromCashierAccountSession(CashierAccountSession session)
        {
            return SumInSession(session, "MovementType = " + (int)CashierMovementType.sales);
        }

        /// <summary>
        /// The manual movements of the session (money in, money out, depletions) and the opening
        /// amount, unless hideOpening (the terminal hides it; the closing report leaves it out too).
        /// </summary>
        public decimal GetTotalMovementsFromCashierAccountSession(CashierAccountSession session, bool hideOpening)
        {
            // Inlet, outlet and depletion are always summed; opening is added only when
            // hideOpening is false.
            var types = new List<int> { (int)CashierMovementType.Inlet, (int)CashierMovementType.Outlet, (int)CashierMovementType.Depletion };
            if (!hideOpening)
                types.Add((int)CashierMovementType.Opening);
            // The type ids are integers taken from the enum and written straight into the SQL
            // text, for example "MovementType IN (a, b, c)" with the three manual types.
            return SumInSession(session, "MovementType IN (" + string.Join(", ", types) + ")");
        }

        private decimal SumInSession(CashierAccountSession session, string movementCondition)
        {
            // A session with no EndDate is summed up to the current time. Both bounds are
            // inclusive.
            var end = session.EndDate ?? DateTime.Now;
            return Sum("BusinessAccountId = @p_accountId AND CreationDate >= @p_start AND CreationDate <= @p_end AND " + movementCondition,
                _currentDb.CreateParameter("@p_accountId", session.CashierAccountId),
                _currentDb.CreateParameter("@p_start", session.StartDate),
                _currentDb.CreateParameter("@p_end", end));
        }

        private decimal Sum(string condition, params IDbDataParameter[] parameters)
        {
            // IFNULL turns a query that matches no rows into 0, and the null and DBNull check
            // below also returns 0.
            var value = _currentDb.ExecuteScalarCommand("SELECT IFNULL(SUM(" + SignedAmount + "), 0) FROM BusinessAccountLedger WHERE " + condition + ";", parameters);
            return value == null || value == DBNull.Value ? 0m : Convert.ToDecimal(value);
        }
    }
}
