using System;
using System.Threading;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// Runs the stored scheduled tasks when they are due, as the main window did: every 30 seconds
    /// each undone task whose latest occurrence has come and is not yet in its history is run, and
    /// the occurrence is recorded in the history. One that came before the service started runs only
    /// when the task's RecoveryOption is ExecuteTheLast.
    /// </summary>
    public class TaskSchedulerService
    {
        private readonly TaskSchedulerManager _manager = new TaskSchedulerManager();
        private bool _isWorking;
        private Timer _timer;
        private DateTime? _started;

        public void Start()
        {
            if (_timer == null)
            {
                _started = DateTime.Now;
                _timer = new Timer(state => RunDueTasks(DateTime.Now), null, TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(30));
            }
        }

        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Runs the tasks due at now; a tick that comes while tasks still run is skipped. Called without
        /// Start, its first now is when the service started.
        /// </summary>
        public void RunDueTasks(DateTime now)
        {
            if (_isWorking) return;
            _isWorking = true;
            _started = _started ?? now;
            try
            {
                foreach (var task in _manager.GetAllUndoneTasks().Values)
                {
                    DateTime? occurrence = LastOccurrence(task, now);
                    var last = _manager.GetLastExecutedScheduledTask(task.Id);
                    if (occurrence == null || (last != null && last.StartDate >= occurrence.Value)
                        || (occurrence < _started && task.RecoveryOption != (int)RecoveryOptions.ExecuteTheLast))
                        continue;
                    DateTime started = DateTime.Now;
                    task.Execute(null);
                    _manager.SaveHistory(started, task.Id, occurrence.Value, occurrence.Value.ToString("yyyy-MM-dd HH:mm"));
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                _isWorking = false;
            }
        }

        /// <summary>
        /// The latest occurrence at or before now: Recurrent every MinutesInterval minutes from
        /// StartTime; Weekly on DaysOfWeek and Monthly on DaysOfMonth of Months, at StartTime's time.
        /// Null when none has come since StartTime.
        /// </summary>
        private static DateTime? LastOccurrence(ScheduledTask task, DateTime now)
        {
            if (task.StartTime > now)
                return null;
            if (task.Frequency == Frequency.Recurrent)
                return task.MinutesInterval > 0 ? task.StartTime.AddMinutes((int)((now - task.StartTime).TotalMinutes / task.MinutesInterval) * task.MinutesInterval) : (DateTime?)null;
            for (DateTime day = now.Date; day >= task.StartTime.Date; day = day.AddDays(-1))
            {
                DateTime at = day + task.StartTime.TimeOfDay;
                bool onDay = task.Frequency == Frequency.Weekly
                    ? task.DaysOfWeek.HasFlag((WeekDays)(1 << (int)day.DayOfWeek))
                    : task.Frequency == Frequency.Monthly && task.DaysOfMonth == day.Day && task.Months.HasFlag((Months)(1 << (day.Month - 1)));
                if (onDay && at <= now && at >= task.StartTime)
                    return at;
            }
            return null;
        }
    }
}
