/*
 * Acts as a facade over the scheduled-task and task-history providers. It loads, saves and deletes
 * scheduled tasks, the last two through DataOperationsManager. Each run is recorded as a history
 * entry, which GetLastExecutedScheduledTask later finds by task id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public class TaskSchedulerManager
    {
        private readonly ScheduledTaskProvider _taskProvider = new ScheduledTaskProvider();
        private readonly TaskSchedulerProvider _taskSchedulerProvider = new TaskSchedulerProvider();
        private readonly HistoryTaskScheduler _historyTaskScheduler = new HistoryTaskScheduler();
        public Dictionary<Guid, ScheduledTask> GetAllActiveTasks()
        {
            return _taskProvider.GetAllActive();
        }
        public bool Save(ScheduledTask entity, bool isNew)
        {
            return DataOperationsManager.Save(_taskProvider, entity, isNew);
        }

        /// <summary>
        /// Reuses the single _historyTaskScheduler object. Every field is overwritten and a new Id
        /// is assigned before each save-as-new, so no values from an earlier call are carried over.
        /// The terminal is taken from the ini configuration.
        /// </summary>
        public void SaveHistory(DateTime startTime, Guid taskId, DateTime startDate, string occurrence)
        {
            _historyTaskScheduler.Id = Guid.NewGuid();
            _historyTaskScheduler.TaskId = taskId;
            _historyTaskScheduler.StartDate = startDate;
            _historyTaskScheduler.StartTime = startTime;
            _historyTaskScheduler.Occurrence = occurrence;
            _historyTaskScheduler.Terminal = IniFile.Terminal.ToString();
            _taskSchedulerProvider.Save(_historyTaskScheduler, true);
        }

        public bool Delete(ScheduledTask entity) 
        {
            return DataOperationsManager.Delete(_taskProvider, entity);
        }

        public List<ScheduledTask> GetAllScheduledTask()
        {
           return _taskProvider.GetAll();
        }

        public Dictionary<Guid, ScheduledTask> GetAllUndoneTasks()
        {
            return _taskProvider.GetAllUndoneTasks();
        }

        /// <summary>
        /// Loads all history and filters it in memory. The entry with the latest StartDate wins,
        /// ties are not broken by StartTime, and the result is null if the task has no history.
        /// </summary>
        public HistoryTaskScheduler GetLastExecutedScheduledTask(Guid taskId)
        {
            return _taskSchedulerProvider.GetAll().Where(t => t.TaskId.Equals(taskId))
                .OrderByDescending(t => t.StartDate).FirstOrDefault();
        }
    }
}
