using System;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Background tasks (J25) on the program's own schema, made the current database by the widgets' fixture.
    /// </summary>
    [Collection("Widgets")]
    public class BusinessTasksTests
    {
        [Fact]
        public void StoredUpdatePricesTaskAppliesItsPricesAndIsMarkedExecuted()
        {
            var db = Db.CurrentDatabase;
            // the lists the start loads before any item is read
            GlobalVars.LoadBatchTypes();
            GlobalVars.LoadSerialNumberTypes();
            GlobalVars.LoadItemAttributes();
            var items = new ItemProvider(db);
            string key = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            items.Save(new ItemBE { KeyId = key, Description = "price task", ExtraTableType = "", NetPrice1 = 1m, RetailPrice1 = 1.23m, NetPrice2 = 2m, RetailPrice2 = 2.46m }, true);

            var task = new UpdatePricesTask { TaskGuid = Guid.NewGuid(), Description = "prices", ExecutionDate = DateTime.Now, Status = AppTaskStatus.NotExecuted };
            new AppTaskProvider(db).Save(task, true);
            new ItemTempPricesProvider(db).Save(new ItemTempPrices { ItemKeyId = key, AppTaskGuid = task.TaskGuid, NetPrice1 = 10m, RetailPrice1 = 12.3m, IgnorePrice2 = true, NetPrice2 = 99m, ApplyPricesDate = DateTime.Now });

            var stored = new AppTaskProvider(db).GetUpdatePricesTasks().Single(t => t.TaskGuid == task.TaskGuid);
            stored.Execute(null);

            var item = items.Get(key);
            Assert.Equal(10m, item.NetPrice1);
            Assert.Equal(12.3m, item.RetailPrice1);
            Assert.Equal(2m, item.NetPrice2);
            Assert.Equal(AppTaskStatus.Executed, new AppTaskProvider(db).GetStatus(task.TaskGuid.ToString()));
        }
    }
}
