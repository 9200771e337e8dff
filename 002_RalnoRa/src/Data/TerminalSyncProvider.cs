using System;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Flags left for other terminals (table TerminalSync): a row names the terminal and what it
    /// has to reload, e.g. "update_config".
    /// </summary>
    public class TerminalSyncProvider
    {
        private readonly DbUniversal _currentDb;

        public TerminalSyncProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public TerminalSyncProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Inserts the flag for its terminal (isNew); otherwise the terminal's row with the same
        /// flag is stamped again. Returns false when no row was written.
        /// </summary>
        public bool Save(TerminalSyncBE entity, bool isNew)
        {
            DbParameter[] parameters =
            {
                _currentDb.CreateParameter("@p_terminalId", entity.Terminal),
                _currentDb.CreateParameter("@p_flag", entity.Flag)
            };

            string sql = isNew
                ? "INSERT INTO TerminalSync (TerminalId, Flag) VALUES (@p_terminalId, @p_flag);"
                : "UPDATE TerminalSync SET SyncStamp = now() WHERE TerminalId = @p_terminalId AND Flag = @p_flag;";

            return _currentDb.ExecuteCommand(sql, parameters) > 0;
        }
    }
}
