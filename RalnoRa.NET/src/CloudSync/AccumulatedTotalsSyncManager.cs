using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalnoRa.Data;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    /// <summary>
    /// Sends the accumulated totals to the cloud, one day at a time. A day waits in CloudAccSync
    /// (NeedSync = 1) for each totals table; this terminal first claims the pending days
    /// (ExclusiveTerminal, ExpiryDate: a claim lasts one hour, so another terminal may take over
    /// after a crash), sends each claimed day and then clears its flag.
    /// </summary>
    public class AccumulatedTotalsSyncManager
    {
        int _synchronizing;

        public bool IsSynchronizing { get { return _synchronizing != 0; } }

        /// <summary>
        /// One run over every totals table. A run already going makes this return at once.
        /// </summary>
        public async Task SyncAction()
        {
            if (Interlocked.Exchange(ref _synchronizing, 1) == 1)
            {
                return;
            }

            try
            {
                CloudSyncService.Instance.NotifySynchronization("Accumulated totals synchronization started", CloudSyncServiceCategory.Accumulated);

                var requestManager = new CloudTableSyncRequestManager();
                var database = Db.CurrentDatabase.Clone();

                foreach (var provider in EntitiesCloudSyncManager.Mappings.Where(m => m.Item1.IsAccumulatedTotal).Select(m => m.Item2).Distinct())
                {
                    if (!await SyncProvider(provider, requestManager, database))
                    {
                        break;
                    }
                }

                CloudSyncService.Instance.NotifySynchronization("Accumulated totals synchronization ended", CloudSyncServiceCategory.Accumulated);
            }
            catch (Exception ex)
            {
                CloudSyncService.Instance.NotifyError($"Accumulated totals synchronization: {ex.Message}", ex, CloudSyncServiceCategory.Accumulated);
            }
            finally
            {
                Interlocked.Exchange(ref _synchronizing, 0);
            }
        }

        /// <summary>
        /// False when the cloud could not take a day, so the run stops; the day keeps its flag.
        /// </summary>
        static async Task<bool> SyncProvider(ICloudTableConfigProvider provider, CloudTableSyncRequestManager requestManager, DbUniversal database)
        {
            var terminal = database.CreateParameter("@p_terminal", IniFile.Terminal);
            var entityType = database.CreateParameter("@p_entityType", provider.TableName);

            database.ExecuteCommand(
                @"UPDATE CloudAccSync SET ExclusiveTerminal = @p_terminal, ExpiryDate = now()
                    WHERE EntityType = @p_entityType AND NeedSync = 1
                        AND (ExclusiveTerminal = 0 OR ExclusiveTerminal = @p_terminal OR ExpiryDate IS NULL OR ExpiryDate <= date_sub(now(), interval 1 hour));",
                terminal, entityType);

            var days = database.GetDataTable(
                @"SELECT SyncDate FROM CloudAccSync
                    WHERE EntityType = @p_entityType AND NeedSync = 1 AND ExclusiveTerminal = @p_terminal
                    ORDER BY SyncDate DESC;",
                database.CreateParameter("@p_terminal", IniFile.Terminal),
                database.CreateParameter("@p_entityType", provider.TableName));

            var configManager = new CloudSyncTableConfigManager(provider);
            foreach (DataRow day in days.Rows)
            {
                var date = Convert.ToDateTime(day["SyncDate"]);
                var tables = configManager.FillByDate(EntitiesCloudSyncManager.BatchSize, date);

                if (tables.Count == 0)
                {
                    // No totals left for the day: the cloud drops the ones it holds.
                    var emptyDay = new CloudSyncTable(provider.TypeName) { Delete = true };
                    emptyDay.AddValue("SyncDate", date.Date, false, false);
                    tables.Add(emptyDay);
                }

                foreach (var table in tables)
                {
                    if (!await requestManager.SendTable(table))
                    {
                        return false;
                    }
                }

                database.ExecuteCommand(
                    @"UPDATE CloudAccSync SET NeedSync = 0, ExclusiveTerminal = 0, ExpiryDate = NULL
                        WHERE EntityType = @p_entityType AND SyncDate = @p_syncDate;",
                    database.CreateParameter("@p_entityType", provider.TableName),
                    database.CreateParameter("@p_syncDate", date.Date));
            }

            if (days.Rows.Count > 0)
            {
                CloudSyncService.Instance.NotifyInformation($"{provider.TypeName}: {days.Rows.Count} days sent", CloudSyncServiceCategory.Accumulated);
            }
            return true;
        }

        /// <summary>
        /// Asks the cloud to drop the totals of the date range (a delete record with the range per
        /// totals table), before they are recalculated and sent again.
        /// </summary>
        public async Task ClearAccumulatedTotalsBetweenDates(DateTime startDate, DateTime endDate)
        {
            var requestManager = new CloudTableSyncRequestManager();
            foreach (var provider in EntitiesCloudSyncManager.Mappings.Where(m => m.Item1.IsAccumulatedTotal).Select(m => m.Item2).Distinct())
            {
                var table = new CloudSyncTable(provider.TypeName) { Delete = true };
                table.AddValue("StartDate", startDate.Date, false, false);
                table.AddValue("EndDate", endDate.Date, false, false);

                if (!await requestManager.SendTable(table))
                {
                    CloudSyncService.Instance.NotifyWarning($"{provider.TypeName}: the cloud did not clear {startDate:d} - {endDate:d}", CloudSyncServiceCategory.Recalculation);
                }
            }
        }
    }
}
