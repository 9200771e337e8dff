using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.CloudSync;

namespace RalnoRa.Data
{
    /// <summary>
    /// The cloud sync stamps of the synchronised tables: a row is synced while its CloudSyncStamp
    /// equals its sync column, and is sent again once CloudSyncStamp is reset.
    /// </summary>
    public class CloudEntitiesSyncProvider
    {
        private DbUniversal _currentDb;

        public CloudEntitiesSyncProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Marks the rows the where clause selects (its parameters given) as synced: their
        /// CloudSyncStamp takes the value of the sync column. False when no row matched.
        /// </summary>
        public bool UpdateCloudSyncStamp(string table, string column, string where, IDbDataParameter[] parameters)
        {
            return _currentDb.ExecuteCommand("UPDATE " + table + " SET CloudSyncStamp = " + column + " " + where + ";", parameters) > 0;
        }

        /// <summary>
        /// Resets the sales documents of the days from startDate to endDate (both included), so the
        /// next sync sends them again.
        /// </summary>
        public void MarkDocumentsForSyncBetweenDates(DateTime startDate, DateTime endDate)
        {
            ResetBetweenDates(new DocumentsCloudTableConfigProvider().GetResetCloudSyncStampQuery(), startDate, endDate);
        }

        /// <summary>
        /// Resets the rows of each provider's table in the days from startDate to endDate (both
        /// included), by the provider's own reset query; a provider without one is skipped.
        /// </summary>
        public void MarkEntitiesForSyncBetweenDates(DateTime startDate, DateTime endDate, List<ICloudTableConfigProvider> providers)
        {
            foreach (var provider in providers)
            {
                if (provider == null)
                {
                    continue;
                }
                ResetBetweenDates(provider.GetResetCloudSyncStampQuery(), startDate, endDate);
            }
        }

        void ResetBetweenDates(string query, DateTime startDate, DateTime endDate)
        {
            if (String.IsNullOrEmpty(query))
            {
                return;
            }

            _currentDb.ExecuteCommand(query,
                _currentDb.CreateParameter("@p_startDate", startDate.Date),
                _currentDb.CreateParameter("@p_endDate", endDate.Date.AddDays(1).AddSeconds(-1)));
        }
    }
}
