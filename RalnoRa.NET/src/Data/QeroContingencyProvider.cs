using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The queue of Qero requests that failed and wait to be sent again (table QeroContingency,
    /// one row per document). A terminal takes rows for itself by writing its number in
    /// ExclusiveTerminal and the time in ExpiryDate; a row is free when ExclusiveTerminal is 0 or
    /// its lock is more than an hour old, as the contingency report shows it.
    /// </summary>
    public class QeroContingencyProvider
    {
        private readonly DbUniversal _currentDb;

        public QeroContingencyProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public QeroContingencyProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Queues the request as a free row; a second failure of the same document replaces the
        /// queued request, its error and its attempt count.
        /// </summary>
        public void Save(QeroContingency contingency)
        {
            string sql = @"INSERT INTO QeroContingency
                                (DocumentGuid, ContentRequest, PhoneNumber, MovementType, ErrorSource, ErrorDescription, Attempts, CreationDate, ExclusiveTerminal)
                           VALUES
                                (@p_documentGuid, @p_contentRequest, @p_phoneNumber, @p_movementType, @p_errorSource, @p_errorDescription, @p_attempts, now(), 0)
                           ON DUPLICATE KEY UPDATE
                                ContentRequest = VALUES(ContentRequest), PhoneNumber = VALUES(PhoneNumber), MovementType = VALUES(MovementType),
                                ErrorSource = VALUES(ErrorSource), ErrorDescription = VALUES(ErrorDescription), Attempts = VALUES(Attempts);";

            _currentDb.ExecuteCommand(sql,
                _currentDb.CreateParameter("@p_documentGuid", contingency.DocumentGuid.ToString()),
                _currentDb.CreateParameter("@p_contentRequest", contingency.ContentRequest),
                _currentDb.CreateParameter("@p_phoneNumber", contingency.PhoneNumber),
                _currentDb.CreateParameter("@p_movementType", (object)(int)contingency.MovementType),
                _currentDb.CreateParameter("@p_errorSource", (object)(int)contingency.ErrorSource),
                _currentDb.CreateParameter("@p_errorDescription", StringUtils.ValidateStringLength(contingency.ErrorDescription ?? string.Empty, 500)),
                _currentDb.CreateParameter("@p_attempts", (object)contingency.Attempts));
        }

        /// <summary>
        /// True when a row of this document was removed.
        /// </summary>
        public bool Delete(Guid documentGuid)
        {
            return _currentDb.ExecuteCommand("DELETE FROM QeroContingency WHERE DocumentGuid = @p_documentGuid;",
                _currentDb.CreateParameter("@p_documentGuid", documentGuid.ToString())) > 0;
        }

        /// <summary>
        /// Takes up to batchSize free rows, oldest first, for the terminal (its own older locks
        /// are renewed too); true when the terminal then holds any row.
        /// </summary>
        public bool LockContingencies(int terminal, int batchSize)
        {
            _currentDb.ExecuteCommand(@"UPDATE QeroContingency SET ExclusiveTerminal = @p_terminal, ExpiryDate = now()
                                        WHERE ExclusiveTerminal = 0 OR ExclusiveTerminal IS NULL OR ExclusiveTerminal = @p_terminal
                                              OR ExpiryDate < date_sub(now(), INTERVAL 1 HOUR)
                                        ORDER BY CreationDate
                                        LIMIT " + Math.Max(batchSize, 0) + ";",
                _currentDb.CreateParameter("@p_terminal", (object)terminal));

            object count = _currentDb.ExecuteScalarCommand("SELECT COUNT(*) FROM QeroContingency WHERE ExclusiveTerminal = @p_terminal;",
                _currentDb.CreateParameter("@p_terminal", (object)terminal));
            return count != null && Convert.ToInt32(count) > 0;
        }

        /// <summary>
        /// The rows the terminal holds, oldest first.
        /// </summary>
        public List<QeroContingency> GetLockedContingencies(int terminal)
        {
            var result = new List<QeroContingency>();
            DataTable dt = _currentDb.GetDataTable("SELECT * FROM QeroContingency WHERE ExclusiveTerminal = @p_terminal ORDER BY CreationDate;",
                _currentDb.CreateParameter("@p_terminal", (object)terminal));

            foreach (DataRow dr in dt.Rows)
            {
                var contingency = new QeroContingency();
                if (!dr.IsNull("DocumentGuid")) contingency.DocumentGuid = new Guid(dr["DocumentGuid"].ToString());
                if (!dr.IsNull("ContentRequest")) contingency.ContentRequest = dr["ContentRequest"].ToString();
                if (!dr.IsNull("PhoneNumber")) contingency.PhoneNumber = dr["PhoneNumber"].ToString();
                if (!dr.IsNull("MovementType")) contingency.MovementType = (QeroMovementType)Convert.ToInt32(dr["MovementType"]);
                if (!dr.IsNull("ErrorSource")) contingency.ErrorSource = (QeroErrorSource)Convert.ToInt32(dr["ErrorSource"]);
                if (!dr.IsNull("ErrorDescription")) contingency.ErrorDescription = dr["ErrorDescription"].ToString();
                if (!dr.IsNull("Attempts")) contingency.Attempts = Convert.ToInt32(dr["Attempts"]);
                result.Add(contingency);
            }

            return result;
        }
    }
}
