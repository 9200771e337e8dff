/*
 * Runs background tasks against the current database that the Widgets collection's fixture
 * provides. The tests cover a stored price-update task run by AppTaskManager and an already
 * executed task leaving the manager's queue. They also cover a recurrent automatic backup driven
 * by TaskSchedulerService at chosen clock times, and MultiBackgroundActions running two actions at
 * once. The asynchronous tests poll with Thread.Sleep up to a fixed bound and then assert, so a
 * timeout shows up as a failed assertion. Global state they touch, such as event handlers, the
 * terminal configuration and running managers, is restored in finally blocks.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Extendable_Interfaces;
using RalnoRa.Framework;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Background tasks on the program's own schema, made the current database by the widgets' fixture.
    /// </summary>
    [Collection("Widgets")]
    public class BusinessTasksTests
    {
        [Fact]
        public void StoredUpdatePricesTaskAppliesItsPricesAndIsMarkedExecuted()
        {
            // No fixture is injected here; the database is whatever the Widgets collection made
            // current.
            var db = Db.CurrentDatabase;
            // the lists the start loads before any item is read
            GlobalVars.LoadBatchTypes();
            GlobalVars.LoadSerialNumberTypes();
            GlobalVars.LoadItemAttributes();
            var items = new ItemProvider(db);
            // Each run gets a fresh key of "T" plus eight hex characters, so repeated runs on the
            // same database do not collide.
            string key = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            items.Save(new ItemBE { KeyId = key, Description = "price task", ExtraTableType = "", NetPrice1 = 1m, RetailPrice1 = 1.23m, NetPrice2 = 2m, RetailPrice2 = 2.46m }, true);

            var task = new UpdatePricesTask { TaskGuid = Guid.NewGuid(), Description = "prices", ExecutionDate = DateTime.Now, Status = AppTaskStatus.NotExecuted };
            new AppTaskProvider(db).Save(task, true);
            // IgnorePrice2 is set, so the 99 for NetPrice2 must not be applied; the assertions
            // below check that NetPrice2 is still 2.
            new ItemTempPricesProvider(db).Save(new ItemTempPrices { ItemKeyId = key, AppTaskGuid = task.TaskGuid, NetPrice1 = 10m, RetailPrice1 = 12.3m, IgnorePrice2 = true, NetPrice2 = 99m, ApplyPricesDate = DateTime.Now });

            // The start's task manager runs the stored task when due, as the missing screen did.
            EventHandler<AppTaskExecuteEventArgs> run = (sender, e) => e.AppTask.Execute(null);
            // The handler is attached before Start so that no execute request raised by the
            // manager goes unanswered.
            GlobalVars.ShowAppTaskExecuteDialogRequest += run;
            // GetAll can yield null entries, which FindAll drops before the list becomes the
            // manager's queue.
            var manager = new AppTaskManager { Tasks = new AppTaskProvider(db).GetAll().FindAll(t => t != null) };
            manager.Start();
            try
            {
                // Polls at most 900 times at 100 ms, about 90 seconds, and stops once NetPrice1
                // reads 10 and GetStatus reports NotExecuted.
                for (int i = 0; i < 900 && (items.Get(key).NetPrice1 != 10m || new AppTaskProvider(db).GetStatus(task.TaskGuid.ToString()) != AppTaskStatus.NotExecuted); i++)
                    Thread.Sleep(100);
            }
            finally
            {
                // Stopping and detaching in finally keeps a failed wait from leaving a running
                // manager or a live handler for later tests in the collection.
                manager.Stop();
                GlobalVars.ShowAppTaskExecuteDialogRequest -= run;
            }

            var item = items.Get(key);
            Assert.Equal(10m, item.NetPrice1);
            Assert.Equal(12.3m, item.RetailPrice1);
            Assert.Equal(2m, item.NetPrice2);
            // A one-off task is dropped once run, so the next start does not set its prices again.
            Assert.DoesNotContain(new AppTaskProvider(db).GetAll(), t => t != null && t.TaskGuid == task.TaskGuid);
        }

        [Fact]
        public void DueTaskThatAnotherClientRanLeavesTheQueue()
        {
            // The task is saved already marked Executed, as if another client had run it.
            var task = new UpdatePricesTask { TaskGuid = Guid.NewGuid(), Description = "prices run elsewhere", ExecutionDate = DateTime.Now, Status = AppTaskStatus.Executed };
            new AppTaskProvider(Db.CurrentDatabase).Save(task, true);
            // The manager gets only this task, so its queue count reflects this task alone.
            var manager = new AppTaskManager { Tasks = new AppTaskProvider(Db.CurrentDatabase).GetAll().FindAll(t => t != null && t.TaskGuid == task.TaskGuid) };
            manager.Start();
            try
            {
                // the first tick comes after 30 seconds; the task must not stay at the head, where it would hold back every later one
                for (int i = 0; i < 450 && manager.Tasks.Count > 0; i++)
                    Thread.Sleep(100);
            }
            finally
            {
                manager.Stop();
            }
            Assert.Empty(manager.Tasks);
        }

        [Fact]
        public void StoredRecurrentBackupTaskRunsOncePerOccurrence()
        {
            // the task schedulers the start hands ScheduledTaskProvider through MEF
            ScheduledTaskProvider.SetTaskSchedulers(new CompositionContainer(new AssemblyCatalog(typeof(ScheduledTask).Assembly)).GetExports<ITaskScheduler>());
            // The terminal configuration is global; it is swapped for an empty one with
            // TerminalMisc set, and restored in finally.
            var previous = IniFile.TerminalConfiguration;
            IniFile.TerminalConfiguration = new TerminalBE { TerminalMisc = new TerminalMiscConfig() };
            string dir = Path.Combine(Path.GetTempPath(), "bk_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Fixed times relative to 09:00 today are passed to RunDueTasks, so the outcome does
            // not depend on the real clock.
            DateTime start = DateTime.Today.AddHours(9);
            var task = new AutomaticBackup(new BackupTaskSettings { Path = dir }) { Description = "backup", Frequency = Frequency.Recurrent, MinutesInterval = 1, StartTime = start };
            var manager = new TaskSchedulerManager();
            try
            {
                Assert.True(manager.Save(task, true));
                var service = new TaskSchedulerService();
                // One second before the start nothing is due. At +30 s the start occurrence runs,
                // and +50 s does not repeat it. At +2.5 min the +2 min occurrence runs, while the
                // +1 min one missed between calls is never recorded. At +2.9 min nothing new runs.
                service.RunDueTasks(start.AddSeconds(-1));
                service.RunDueTasks(start.AddSeconds(30));
                service.RunDueTasks(start.AddSeconds(50));
                service.RunDueTasks(start.AddMinutes(2.5));
                service.RunDueTasks(start.AddMinutes(2.9));
                // a service started after an occurrence runs it only for ExecuteTheLast, not for Ignore (the task's 0)
                new TaskSchedulerService().RunDueTasks(start.AddMinutes(4.5));
                // The task is saved again with the new recovery option, so the fresh service
                // created afterwards reads ExecuteTheLast.
                task.RecoveryOption = (int)RecoveryOptions.ExecuteTheLast;
                Assert.True(manager.Save(task, false));
                new TaskSchedulerService().RunDueTasks(start.AddMinutes(5.5));

                // The history of this task's Id, sorted, must be exactly start, +2 and +5 minutes;
                // a missing or repeated occurrence fails here.
                Assert.Equal(new[] { start, start.AddMinutes(2), start.AddMinutes(5) }, new TaskSchedulerProvider().GetAll().Where(h => h.TaskId == task.Id).Select(h => h.StartDate).OrderBy(d => d));
                Assert.NotEmpty(Directory.GetFiles(dir, "backup-*.zip"));
            }
            finally
            {
                // Removes the saved task, puts back the terminal configuration and deletes the
                // backup folder with its zip files.
                manager.Delete(task);
                IniFile.TerminalConfiguration = previous;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void BackgroundActionsUpToTheCapacityRunSideBySide()
        {
            // two actions that each wait for the other get through only when both run at once
            var actions = new MultiBackgroundActions(2) { CountAllActions = 2 };
            // Each action signals, then waits up to five seconds for the count to reach zero. That
            // happens only if the other action is running at the same time.
            var started = new CountdownEvent(2);
            var met = new bool[2];
            var completed = new ManualResetEventSlim();
            actions.AllActionsCompleted += (sender, e) => completed.Set();
            for (int i = 0; i < 2; i++)
            {
                // The loop index is passed as the action's argument, so each action writes only
                // its own slot of met.
                actions.AddAction<int>(n => { started.Signal(); met[n] = started.Wait(TimeSpan.FromSeconds(5)); }, i, "action " + i);
            }

            // Allows up to 30 seconds for AllActionsCompleted to fire.
            Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(new[] { true, true }, met);
        }
    }
}
