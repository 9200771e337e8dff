using System;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The log of the exports of personal data (table PersonalDataExportLog).
    /// </summary>
    public class PersonalDataExportLogProvider
    {
        private readonly DbUniversal _currentDb;

        public PersonalDataExportLogProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public PersonalDataExportLogProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Removes the entries of the days before the date; false when the log could not be changed.
        /// </summary>
        public bool DeleteAll(DateTime untilDate)
        {
            try
            {
                _currentDb.ExecuteCommand("DELETE FROM PersonalDataExportLog WHERE OSDate < @p_date", _currentDb.CreateParameter("@p_date", untilDate.Date));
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
