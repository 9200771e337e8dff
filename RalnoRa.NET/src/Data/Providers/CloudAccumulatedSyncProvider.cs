using System;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// Flags days in CloudAccSync whose accumulated totals must be recalculated (NeedUpdate = 1);
    /// the accumulated totals update service recalculates them and clears the flag.
    /// </summary>
    public class CloudAccumulatedSyncProvider
    {
        private DbUniversal _currentDb;

        public CloudAccumulatedSyncProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public CloudAccumulatedSyncProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Marks the day of the given date for recalculation: every row of the day, and a row of
        /// no entity type that holds the flag while the day has no other row.
        /// </summary>
        public void SetNeedUpdate(DateTime date)
        {
            _currentDb.ExecuteCommand(
                @"INSERT INTO CloudAccSync (SyncDate, EntityType, NeedSync, NeedUpdate) VALUES (@p_syncDate, '', 0, 1)
                    ON DUPLICATE KEY UPDATE NeedUpdate = 1;
                  UPDATE CloudAccSync SET NeedUpdate = 1 WHERE SyncDate = @p_syncDate;",
                _currentDb.CreateParameter("@p_syncDate", date.Date));
        }
    }
}
