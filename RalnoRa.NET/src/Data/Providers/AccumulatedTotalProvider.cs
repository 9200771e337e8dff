using System;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// The accumulated totals tables (item, item group, salesman, terminal) and their days in
    /// CloudAccSync.
    /// </summary>
    public class AccumulatedTotalProvider
    {
        private DbUniversal _currentDb;

        public AccumulatedTotalProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Counts the rows of a totals table as synced (Sync) or waiting for the cloud (NotSync),
        /// by the NeedSync flag of their day for that table.
        /// </summary>
        public static string GetSyncStatusQuery(string table)
        {
            return @"select
                sum(case when sync.NeedSync = 0 THEN 1 ELSE 0 END) AS Sync,
                sum(case when sync.NeedSync is null or sync.NeedSync != 0 THEN 1 ELSE 0 END) as NotSync
            from " + table + @" AS total
                LEFT JOIN cloudaccsync AS sync
                    ON sync.SyncDate = total.SyncDate AND sync.EntityType = '" + table + "';";
        }

        /// <summary>
        /// Marks every day from startDate to endDate (both included) for recalculation.
        /// </summary>
        public void ForceRecalcBetweenDates(DateTime startDate, DateTime endDate)
        {
            var provider = new CloudAccumulatedSyncProvider(_currentDb);
            for (var date = startDate.Date; date <= endDate.Date; date = date.AddDays(1))
            {
                provider.SetNeedUpdate(date);
            }
        }
    }
}
