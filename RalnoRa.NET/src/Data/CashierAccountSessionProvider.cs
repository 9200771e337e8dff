/*
 * Finds the open session of a cashier account and inserts or updates session rows. Save chooses
 * insert or update from the Id. ParametersOf builds the column parameters for both paths, writing
 * NULL into EndDate while a session is open, which is the state GetOpenSession looks for.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Opening and closing of cashier accounts (table CashierAccountSession). A session without an
    /// EndDate is open.
    /// </summary>
    public class CashierAccountSessionProvider
    {
        /// <summary>
        /// The written columns, in order. Id is not listed: inserts leave it to the database, and
        /// updates add it as the key. The order also positions the parameters that ParametersOf
        /// indexes into.
        /// </summary>
        private static readonly string[] Columns =
        {
            "Guid", "StartDate", "EndDate", "SalesmanId", "CashierAccountId", "IsSessionOwner", "OpenSalesmanId", "CloseSalesmanId", "Balance"
        };

        /// <summary>
        /// The database every query runs on, fixed by the constructor.
        /// </summary>
        private readonly DbUniversal _currentDb;

        public CashierAccountSessionProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public CashierAccountSessionProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public bool IsOpenCashier(int cashierAccountId)
        {
            return GetOpenSession(cashierAccountId) != null;
        }

        /// <summary>
        /// The open session of the cashier account, or null.
        /// </summary>
        public CashierAccountSession GetOpenSession(int cashierAccountId)
        {
            // If several sessions of the account lack an EndDate, the one with the latest
            // StartDate is returned.
            var row = _currentDb.GetDataRow("SELECT * FROM CashierAccountSession WHERE CashierAccountId = @p_cashierAccountId AND EndDate IS NULL ORDER BY StartDate DESC LIMIT 1;",
                _currentDb.CreateParameter("@p_cashierAccountId", cashierAccountId));
            return row == null ? null : DataRowMapper.Fill(new CashierAccountSession(), row);
        }

        /// <summary>
        /// A session with Id 0 is new; its Id is read back after the insert.
        /// </summary>
        public void Save(CashierAccountSession session)
        {
            // Id 0 means the session has never been stored, so it is inserted.
            Save(session, session.Id == 0);
        }

        public void Save(CashierAccountSession session, bool isNew)
        {
            if (isNew)
            {
                _currentDb.ExecuteCommand(DataRowMapper.InsertSql("CashierAccountSession", Columns), ParametersOf(session));
                // The new Id is taken as the highest Id among the account's sessions. This gives
                // the inserted row only if no other session of the same account is inserted in
                // between.
                session.Id = Convert.ToInt32(_currentDb.ExecuteScalarCommand("SELECT MAX(Id) FROM CashierAccountSession WHERE CashierAccountId = @p_cashierAccountId;",
                    _currentDb.CreateParameter("@p_cashierAccountId", session.CashierAccountId)));
            }
            else
            {
                // The key parameter @p_Id is appended after the column parameters.
                var parameters = new List<IDbDataParameter>(ParametersOf(session)) { _currentDb.CreateParameter("@p_Id", session.Id) };
                // The update sets every column of Columns, with Id passed in the column list and
                // also named as the key.
                _currentDb.ExecuteCommand(DataRowMapper.UpdateSql("CashierAccountSession", new List<string>(Columns) { "Id" }, new[] { "Id" }), parameters.ToArray());
            }
        }

        private IDbDataParameter[] ParametersOf(CashierAccountSession session)
        {
            var parameters = DataRowMapper.Parameters(_currentDb, session, Columns);
            // An open session stores no end date.
            if (!session.EndDate.HasValue)
                parameters[Array.IndexOf(Columns, "EndDate")].Value = DBNull.Value;
            return parameters;
        }
    }
}
