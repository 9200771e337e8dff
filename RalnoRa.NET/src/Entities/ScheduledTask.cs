namespace RalnoRa.Entities
{
    using System;
    using System.ComponentModel;

    using RalnoRa.Utils;

    /// <summary>
    /// A task run on a schedule by a task scheduler plug-in (table ScheduledTasks): when it
    /// starts and ends, how often it repeats, who is told of the result, and the scheduler's own
    /// settings.
    /// </summary>
    public abstract class ScheduledTask : BaseAppTask
    {
        private bool _isExecuting;

        protected ScheduledTask(IConfig settings)
        {
            Settings = settings;
            Id = Guid.NewGuid();
            Active = true;
        }

        public Guid Id { get; set; }
        public IConfig Settings { get; set; }
        public abstract Guid TaskSchedulerId { get; }
        public bool Active { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndDate { get; set; }
        public Frequency Frequency { get; set; }
        public WeekDays DaysOfWeek { get; set; }
        public int DaysOfMonth { get; set; }
        public Months Months { get; set; }
        public int MinutesInterval { get; set; }
        public string EmailToNotify { get; set; }
        public Guid ConfiguredEmailId { get; set; }
        public bool IsEnabledToNotifyByEmail { get; set; }
        public bool IsEnabledToNotifyBySMS { get; set; }
        public string PhoneNumberToNotify { get; set; }
        public int RecoveryOption { get; set; }
        public int NotifyOption { get; set; }

        public override bool IsExecuting { get { return _isExecuting; } }

        /// <summary>
        /// Does the scheduler's work and tells how it went.
        /// </summary>
        public abstract FunctionResponse Execute();

        public abstract ScheduledTask Clone();

        /// <summary>
        /// Runs the task on the worker (or here, when the worker is busy); the status follows the
        /// result.
        /// </summary>
        public override void Execute(BackgroundWorker bw)
        {
            DoWorkEventHandler work = null;
            work = (sender, e) =>
            {
                bw.DoWork -= work;
                Run();
            };
            if (bw != null && !bw.IsBusy)
            {
                bw.DoWork += work;
                bw.RunWorkerAsync();
            }
            else
            {
                Run();
            }
        }

        /// <summary>
        /// Takes the schedule and notification settings of another task (not its settings object,
        /// which the caller gives).
        /// </summary>
        public void CopyFrom(ScheduledTask other)
        {
            Id = other.Id;
            Description = other.Description;
            Active = other.Active;
            StartTime = other.StartTime;
            EndDate = other.EndDate;
            Frequency = other.Frequency;
            DaysOfWeek = other.DaysOfWeek;
            DaysOfMonth = other.DaysOfMonth;
            Months = other.Months;
            MinutesInterval = other.MinutesInterval;
            EmailToNotify = other.EmailToNotify;
            ConfiguredEmailId = other.ConfiguredEmailId;
            IsEnabledToNotifyByEmail = other.IsEnabledToNotifyByEmail;
            IsEnabledToNotifyBySMS = other.IsEnabledToNotifyBySMS;
            PhoneNumberToNotify = other.PhoneNumberToNotify;
            RecoveryOption = other.RecoveryOption;
            NotifyOption = other.NotifyOption;
            Status = other.Status;
            ExecutionDate = other.ExecutionDate;
        }

        private void Run()
        {
            _isExecuting = true;
            try
            {
                var response = Execute();
                Status = response != null && response.Success ? AppTaskStatus.Executed : AppTaskStatus.NotExecuted;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                Status = AppTaskStatus.NotExecuted;
            }
            finally
            {
                ExecutionDate = DateTime.Now;
                _isExecuting = false;
            }
        }
    }
}
