using System;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The log of the functions users ran (table CommandExecutionLog).
    /// </summary>
    public class CommandExecutionLogProvider
    {
        private readonly DbUniversal _currentDb;

        public CommandExecutionLogProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public CommandExecutionLogProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Removes the entries of the days before the date; false when the log could not be changed.
        /// </summary>
        public bool DeleteAll(Date untilDate)
        {
            try
            {
                DateTime date = untilDate;
                _currentDb.ExecuteCommand("DELETE FROM CommandExecutionLog WHERE OSDate < @p_date", _currentDb.CreateParameter("@p_date", date.Date));
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }
    }
}
