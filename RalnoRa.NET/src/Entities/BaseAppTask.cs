namespace RalnoRa.Entities
{
    using System;
    using System.ComponentModel;

    using RalnoRa.Utils;

    /// <summary>
    /// A task the application runs in the background (table AppTasks). Stored tasks are
    /// recreated from TaskType and filled from TaskData; Execute does the work on the given
    /// worker.
    /// </summary>
    public abstract class BaseAppTask
    {
        public virtual bool IsNew { get; set; }
        public virtual Guid TaskGuid { get; set; }
        public virtual Type TaskType { get { return this.GetType(); } }
        public virtual string TaskData { get; set; }
        public virtual string Description { get; set; }
        public virtual DateTime ExecutionDate { get; set; }
        public virtual AppTaskStatus Status { get; set; }
        public virtual bool IsNotify { get; set; }
        public virtual bool IsExecuting { get { return false; } }
        public virtual bool IsPersistent { get { return true; } }
        public virtual bool IsNotifying { get; set; }

        public abstract void Execute(BackgroundWorker bw);
    }
}
