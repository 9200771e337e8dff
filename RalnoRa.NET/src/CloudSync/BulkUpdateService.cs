using System;
using System.Threading;
using RalnoRa.Data;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    /// <summary>
    /// The background service that keeps the accumulated totals up to date: every
    /// CloudAccSyncInterval minutes (5 when not set) it recalculates the days waiting
    /// (AccumulatedTotalsUpdateManager), today included as CloudSyncService.GetIncludeTodayFlag
    /// decides. There is one service per process; every instance starts and stops that one.
    /// </summary>
    public class BulkUpdateService
    {
        static readonly object _lock = new object();
        static Timer _timer;
        static int _updating;

        public void Start()
        {
            lock (_lock)
            {
                if (_timer == null)
                {
                    int interval = IniFile.CloudAccSyncInterval > 0 ? IniFile.CloudAccSyncInterval : 5;
                    _timer = new Timer(Update, null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(interval));
                }
            }
        }

        /// <summary>
        /// No update starts after this. With waitForRunningUpdate, returns only once an update
        /// already going has ended.
        /// </summary>
        public void Stop(bool waitForRunningUpdate)
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
            while (waitForRunningUpdate && _updating != 0)
            {
                Thread.Sleep(100);
            }
        }

        static void Update(object state)
        {
            // A tick that comes while the previous update still runs is skipped.
            if (Interlocked.Exchange(ref _updating, 1) == 1)
            {
                return;
            }
            try
            {
                var database = Db.CurrentDatabase.Clone();
                bool includeToday = CloudSyncService.Instance.GetIncludeTodayFlag(GlobalVars.SpecialSettings.IncludeCurrentDateAccumulatedTotalsUpdate, database);
                new AccumulatedTotalsUpdateManager().UpdateAllTotals(database, includeToday, false).Wait();
            }
            catch (Exception ex)
            {
                CloudSyncService.Instance.NotifyError($"Accumulated totals update: {ex.Message}", ex, CloudSyncServiceCategory.Recalculation);
            }
            finally
            {
                Interlocked.Exchange(ref _updating, 0);
            }
        }
    }
}
