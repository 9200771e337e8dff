using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// The log of blind cashier closures whose declared total missed the counted one (table CXLog),
    /// one row an attempt. The key is the cashier account session (CXMovNDOCCX).
    /// </summary>
    public class CXLogProvider : IEntityProvider<CXLogBE>
    {
        private const string Columns = "CXMovNDOCCX, CXMovTerminal, CXMovDate, CXMovTime, CXMovUser, Sales, Declared, Difference, CXMovs";

        private readonly DbUniversal _currentDb;

        public CXLogProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public CXLogProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The last attempt logged for the cashier account session, or null.
        /// </summary>
        public CXLogBE Get(string primaryKey)
        {
            DataRow row = _currentDb.GetDataRow("SELECT " + Columns + " FROM CXLog WHERE CXMovNDOCCX = @p_session ORDER BY CXLogID DESC LIMIT 1",
                _currentDb.CreateParameter("@p_session", primaryKey));
            return row == null ? null : Fill(row);
        }

        public List<CXLogBE> GetAll()
        {
            return _currentDb.GetDataTable("SELECT " + Columns + " FROM CXLog ORDER BY CXLogID").Rows.Cast<DataRow>().Select(Fill).ToList();
        }

        /// <summary>
        /// Removes every attempt logged for the entity's session.
        /// </summary>
        public bool Delete(CXLogBE entity)
        {
            return _currentDb.ExecuteCommand("DELETE FROM CXLog WHERE CXMovNDOCCX = @p_session", _currentDb.CreateParameter("@p_session", entity.CashierAccountSessionId)) > 0;
        }

        /// <summary>
        /// Attempts are only ever added: a row that is not new is not written.
        /// </summary>
        public bool Save(CXLogBE entity, bool isNew)
        {
            if (!isNew)
            {
                return false;
            }
            return _currentDb.ExecuteCommand("INSERT INTO CXLog (" + Columns + ") VALUES (@p_session, @p_terminal, @p_date, @p_time, @p_user, @p_sales, @p_declared, @p_difference, @p_movs)",
                _currentDb.CreateParameter("@p_session", entity.CashierAccountSessionId),
                _currentDb.CreateParameter("@p_terminal", entity.MovTerminal),
                _currentDb.CreateParameter("@p_date", entity.Date.Date),
                _currentDb.CreateParameter("@p_time", entity.Time),
                _currentDb.CreateParameter("@p_user", entity.CloseUser),
                _currentDb.CreateParameter("@p_sales", entity.Sales),
                _currentDb.CreateParameter("@p_declared", entity.Declared),
                _currentDb.CreateParameter("@p_difference", entity.Difference),
                _currentDb.CreateParameter("@p_movs", entity.CXMovs)) > 0;
        }

        private static CXLogBE Fill(DataRow row)
        {
            return new CXLogBE
            {
                CashierAccountSessionId = Convert.ToInt32(row["CXMovNDOCCX"]),
                MovTerminal = Convert.ToInt32(row["CXMovTerminal"]),
                Date = Convert.ToDateTime(row["CXMovDate"]),
                Time = row["CXMovTime"].ToString(),
                CloseUser = Convert.ToInt32(row["CXMovUser"]),
                Sales = Convert.ToDouble(row["Sales"]),
                Declared = Convert.ToDouble(row["Declared"]),
                Difference = Convert.ToDouble(row["Difference"]),
                CXMovs = Convert.ToDouble(row["CXMovs"])
            };
        }
    }
}
