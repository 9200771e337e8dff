/*
 * Hands handlers of the scheduled-task change event the data operation and the task it concerns,
 * both fixed at construction.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.DataSync.Syncers
{
    public class ScheduledTaskSincronizerEventArgs: EventArgs
    {
        public DataOperations Action { get;}
        /// <summary>
        /// Null when the event signals a list reload.
        /// </summary>
        public ScheduledTask Task { get; }

        public ScheduledTaskSincronizerEventArgs(DataOperations action, ScheduledTask task)
        {
            this.Action = action;
            this.Task = task;
        }
    }
}
