/*
 * Looks up, adds and rewrites per-terminal flags in TerminalSync. Get maps one row by hand or
 * returns null, and it logs and rethrows any failure. Save inserts or updates according to the
 * caller's flag. It reports failure by logging and returning false instead of throwing.
 */
using System;
using System.Data;
using System.Data.Common;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Reads and writes the flags of the TerminalSync table, one row per terminal and flag.
    /// </summary>
    public class TerminalSyncProvider
    {
        private DbUniversal _currentDb;

        public TerminalSyncProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public TerminalSyncProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// The flag left for a terminal, or null when it has none of that name.
        /// </summary>
        public TerminalSyncBE Get(int terminal, string flag)
        {
            DbParameter[] parameters = new DbParameter[2];
            string sql = "SELECT Id, TerminalId, Flag FROM TerminalSync WHERE TerminalId = @p_terminalId AND Flag = @p_flag";

            try
            {
                parameters[0] = _currentDb.CreateParameter("@p_terminalId", terminal);
                parameters[1] = _currentDb.CreateParameter("@p_flag", flag);
                DataRow dr = _currentDb.GetDataRow(sql, parameters);
                if (dr == null)
                {
                    return null;
                }

                TerminalSyncBE entity = new TerminalSyncBE();
                // Id is converted through its text form and must be present, because a null Id
                // gives an empty string that Convert.ToInt32 rejects. A null TerminalId or Flag
                // only leaves that property at its default.
                entity.Id = Convert.ToInt32(dr["Id"].ToString());
                if (!dr.IsNull("TerminalId"))
                {
                    entity.Terminal = Convert.ToInt32(dr["TerminalId"].ToString());
                }
                if (!dr.IsNull("Flag"))
                {
                    entity.Flag = dr["Flag"].ToString();
                }
                return entity;
            }
            catch (Exception ex)
            {
                // The failure is logged here and then rethrown unchanged, so callers still see the
                // original exception.
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns true once the command runs without error, even when an update matches no row.
        /// The new row's Id is not read back into the entity.
        /// </summary>
        public bool Save(TerminalSyncBE entity, bool isNew)
        {
            try
            {
                DbParameter[] parameters;
                // The insert names no Id column, so only the update needs the third parameter,
                // which picks the row to rewrite.
                if (isNew)
                {
                    parameters = new DbParameter[2];
                    parameters[0] = _currentDb.CreateParameter("@p_terminalId", entity.Terminal);
                    parameters[1] = _currentDb.CreateParameter("@p_flag", entity.Flag);
                    _currentDb.ExecuteCommand("INSERT INTO TerminalSync (TerminalId, Flag) VALUES (@p_terminalId, @p_flag)", parameters);
                }
                else
                {
                    parameters = new DbParameter[3];
                    parameters[0] = _currentDb.CreateParameter("@p_terminalId", entity.Terminal);
                    parameters[1] = _currentDb.CreateParameter("@p_flag", entity.Flag);
                    parameters[2] = _currentDb.CreateParameter("@p_id", entity.Id);
                    _currentDb.ExecuteCommand("UPDATE TerminalSync SET TerminalId = @p_terminalId, Flag = @p_flag WHERE Id = @p_id", parameters);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and turned into false, so Save never passes an exception
                // to its caller.
                Log.Write(ex);
                return false;
            }
        }
    }
}
