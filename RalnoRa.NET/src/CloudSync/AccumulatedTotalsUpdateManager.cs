using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using RalnoRa.Data;

namespace RalnoRa.CloudSync
{
    /// <summary>
    /// Recalculates the accumulated totals (per item, item group, salesman and terminal) of the
    /// days waiting in CloudAccSync (NeedUpdate = 1) from the sales document lines, and flags each
    /// recalculated day for the cloud (NeedSync = 1). Sales are counted as the sales reports count
    /// them: document types of kind 0, added with cashier flow 1 and subtracted with cashier flow 2.
    /// </summary>
    public class AccumulatedTotalsUpdateManager
    {
        /// <summary>One recalculation at a time in the process (timer and forced recalculation alike)</summary>
        static readonly SemaphoreSlim _updateLock = new SemaphoreSlim(1, 1);

        /// <summary>The totals tables with their key column and the line value it is taken from</summary>
        static readonly Tuple<string, string, string>[] _totalsTables =
        {
            Tuple.Create("itemaccumulatedtotal", "ItemKeyId", "ifnull(documentsbodys.ItemKeyId, '')"),
            Tuple.Create("itemgroupaccumulatedtotal", "GroupId", "ifnull(documentsbodys.ItemGroupId, 0)"),
            Tuple.Create("salesmanaccumulatedtotal", "SalesmanId", "ifnull(documentsbodys.CreationUserId, 0)"),
            Tuple.Create("terminalaccumulatedtotal", "TerminalId", "ifnull(documentsbodys.Terminal, 0)"),
        };

        /// <summary>
        /// Recalculates every waiting day, today only with includeToday (today keeps changing, so
        /// it waits otherwise). With notify, each day done is reported to the cloud sync service.
        /// Each day is recalculated in one transaction; a failing day is rolled back, reported
        /// and keeps its flag.
        /// </summary>
        public async Task UpdateAllTotals(DbUniversal database, bool includeToday, bool notify)
        {
            await _updateLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await Task.Run(() => UpdateWaitingDays(database, includeToday, notify)).ConfigureAwait(false);
            }
            finally
            {
                _updateLock.Release();
            }
        }

        static void UpdateWaitingDays(DbUniversal database, bool includeToday, bool notify)
        {
            var days = database.GetDataTable(
                "SELECT DISTINCT SyncDate FROM CloudAccSync WHERE NeedUpdate = 1" + (includeToday ? "" : " AND SyncDate < CURDATE()") + " ORDER BY SyncDate;");

            foreach (DataRow day in days.Rows)
            {
                var date = Convert.ToDateTime(day["SyncDate"]).Date;
                try
                {
                    database.StartTransaction();
                    foreach (var table in _totalsTables)
                    {
                        UpdateDay(database, table.Item1, table.Item2, table.Item3, date);
                    }
                    database.ExecuteCommand("UPDATE CloudAccSync SET NeedUpdate = 0 WHERE SyncDate = @p_syncDate;",
                        database.CreateParameter("@p_syncDate", date));
                    database.CommitTransaction();

                    if (notify)
                    {
                        CloudSyncService.Instance.NotifyInformation($"Accumulated totals of {date:d} recalculated", CloudSyncServiceCategory.Recalculation);
                    }
                }
                catch (Exception ex)
                {
                    database.RollbackTransaction();
                    CloudSyncService.Instance.NotifyError($"Accumulated totals of {date:d}: {ex.Message}", ex, CloudSyncServiceCategory.Recalculation);
                }
            }
        }

        /// <summary>
        /// Replaces the day's rows of one totals table. Net figures come from the line's net
        /// amount, gross ones from its total; the net discount is the line's discount in the same
        /// net/gross proportion; the cost is quantity times average cost price (net), grossed up
        /// the same way; profit is total minus cost.
        /// </summary>
        static void UpdateDay(DbUniversal database, string tableName, string keyColumn, string lineColumn, DateTime date)
        {
            database.ExecuteCommand("DELETE FROM " + tableName + " WHERE SyncDate = @p_syncDate;",
                database.CreateParameter("@p_syncDate", date));

            const string sign = "(case xconfigdocumentstypes.CashierFlow when 1 then 1 when 2 then -1 else 0 end)";
            const string grossRatio = "(case when ifnull(documentsbodys.TotalNetAmount, 0) = 0 then 1 else ifnull(documentsbodys.TotalAmount, 0) / documentsbodys.TotalNetAmount end)";
            const string costNet = "(ifnull(documentsbodys.Quantity, 0) * ifnull(documentsbodys.AverageCostPrice, 0))";

            database.ExecuteCommand(
                "INSERT INTO " + tableName + @" (SyncDate, " + keyColumn + @", TotalNet, Total, Qnt, TotalDiscountsNet, TotalDiscounts, CostNet, Cost, ProfitNet, Profit)
                    SELECT @p_syncDate, " + lineColumn + @",
                        sum(" + sign + @" * ifnull(documentsbodys.TotalNetAmount, 0)),
                        sum(" + sign + @" * ifnull(documentsbodys.TotalAmount, 0)),
                        sum(" + sign + @" * ifnull(documentsbodys.Quantity, 0)),
                        sum(" + sign + @" * ifnull(documentsbodys.TotalDiscounts, 0) / " + grossRatio + @"),
                        sum(" + sign + @" * ifnull(documentsbodys.TotalDiscounts, 0)),
                        sum(" + sign + @" * " + costNet + @"),
                        sum(" + sign + @" * " + costNet + @" * " + grossRatio + @"),
                        sum(" + sign + @" * (ifnull(documentsbodys.TotalNetAmount, 0) - " + costNet + @")),
                        sum(" + sign + @" * (ifnull(documentsbodys.TotalAmount, 0) - " + costNet + @" * " + grossRatio + @"))
                    FROM documentsbodys
                        INNER JOIN xconfigdocumentstypes ON xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
                    WHERE xconfigdocumentstypes.DocumentType = 0 AND xconfigdocumentstypes.CashierFlow IN (1, 2)
                        AND documentsbodys.CreationDate >= @p_syncDate AND documentsbodys.CreationDate < @p_nextDate
                    GROUP BY " + lineColumn + ";",
                database.CreateParameter("@p_syncDate", date),
                database.CreateParameter("@p_nextDate", date.AddDays(1)));

            database.ExecuteCommand(
                @"INSERT INTO CloudAccSync (SyncDate, EntityType, NeedSync, NeedUpdate) VALUES (@p_syncDate, @p_entityType, 1, 0)
                    ON DUPLICATE KEY UPDATE NeedSync = 1, NeedUpdate = 0;",
                database.CreateParameter("@p_syncDate", date),
                database.CreateParameter("@p_entityType", tableName));
        }
    }
}
