using System;
using System.Collections.Generic;
using RalnoRa.CloudSync;
using RalnoRa.Data;
using RalnoRa.Entities;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Cloud sync of a table through the program's own provider and manager, on the schema
    /// InitializeDatabase creates (the widget tests' database): pending rows are read, stamped as
    /// synced, and marked again for a range of days.
    /// </summary>
    [Collection("Widgets")]
    public class SyncCloudTablesTests
    {
        readonly DbUniversal _db;

        public SyncCloudTablesTests(WidgetsDatabase database)
        {
            _db = Db.CurrentDatabase;
        }

        [Fact]
        public void PendingRowsAreFilledStampedAndMarkedAgain()
        {
            var provider = new PaymentTypeCloudTableConfigProvider();
            _db.ExecuteCommand("insert into xconfigpaymenttypes (Id, Description) values (901, 'sync a'), (902, 'sync b');");
            try
            {
                _db.ExecuteCommand("update xconfigpaymenttypes set SyncStamp = now(), CloudSyncStamp = null;");
                int rows = Convert.ToInt32(_db.ExecuteScalarCommand("select count(*) from xconfigpaymenttypes;"));

                var table = new CloudSyncTableConfigManager(provider).Fill();
                Assert.Equal(rows, table.Values.Count);
                Assert.Equal(Tuple.Create(0, rows), provider.GetCloudSyncStatus(_db));

                Assert.True(provider.UpdateCloudSyncStamp(table, table.Values[0], _db));
                Assert.Equal(Tuple.Create(1, rows - 1), provider.GetCloudSyncStatus(_db));
                Assert.Equal(rows - 1, new CloudSyncTableConfigManager(provider).Fill().Values.Count);

                new CloudEntitiesSyncProvider(_db).MarkEntitiesForSyncBetweenDates(DateTime.Today, DateTime.Today, new List<ICloudTableConfigProvider> { provider });
                Assert.Equal(Tuple.Create(0, rows), provider.GetCloudSyncStatus(_db));

                // Config and XConfigCurrency are synced tables too (the stamp of MySqlInit202013).
                Assert.True(new ConfigProvider(_db).Save(new XConfigMisc(), true));
                foreach (var other in new ICloudTableConfigProvider[] { new ConfigCloudTableConfigProvider(), new DocumentCurrencyCloudTableConfigProvider() })
                {
                    var pending = new CloudSyncTableConfigManager(other).Fill();
                    Assert.True(other.UpdateCloudSyncStamp(pending, pending.Values[0], _db));
                    Assert.Equal(pending.Values.Count - 1, new CloudSyncTableConfigManager(other).Fill().Values.Count);
                }
                // a document currency is read again by its Id when it alone is synced
                var currency = new DocumentCurrencyBE { Id = Convert.ToInt32(_db.ExecuteScalarCommand("select min(Id) from XConfigCurrency;")) };
                Assert.Single(new CloudSyncTableConfigManager(new DocumentCurrencyCloudTableConfigProvider()).FillSingleEntity(currency).Values);
                // a setting changed after it was sent is sent again (the stamps hold whole seconds)
                System.Threading.Thread.Sleep(1000);
                Assert.True(new ConfigProvider(_db).Save(new XConfigMisc { DeductibleTax = 1 }, false));
                Assert.Single(new CloudSyncTableConfigManager(new ConfigCloudTableConfigProvider()).Fill().Values);
            }
            finally
            {
                _db.ExecuteCommand("delete from xconfigpaymenttypes where Id in (901, 902); delete from config where Id = 'XConfigMisc';");
            }
        }
    }
}
