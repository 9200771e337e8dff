/*
 * Event argument types for background processes: a request to show the progress of a set of items,
 * notice of a newly registered process, the state a running process reads and writes, and the
 * outcome passed on completion.
 */
using System;
using System.Collections.Concurrent;

namespace RalnoRa.Utils.BackgroundProcess
{
    #region Event Args

    public class ViewProgressRequestEventArgs : EventArgs
    {
        public ViewProgressRequestEventArgs(ConcurrentBag<BackgroundProcessItem> processToShow)
        {
            // The bag reference is stored as given, so later changes to it show through
            // ProcessToShow.
            this.ProcessToShow = processToShow;
        }
        public ConcurrentBag<BackgroundProcessItem> ProcessToShow { get; private set; }
    }

    public class NewProcessRegisteredEventArgs : EventArgs
    {
        public NewProcessRegisteredEventArgs(BackgroundProcess process)
        {
            this.Process = process;
        }
        public BackgroundProcess Process { get; private set; }
    }

    public class ProcessEventArgs : EventArgs
    {
        public object Argument { get; set; }
        public bool Cancel { get; set; }
        public bool HasErrors { get; set; }
        /// <summary>
        /// The internal setter means only code in this assembly can raise the flag, while the
        /// process body only reads it to stop early.
        /// </summary>
        public bool CancellationPending { get; internal set; }
        public object Result { get; set; }
        public bool ShowWindow { get; set; }
    }

    public class ProcessCompletedEventArgs : EventArgs
    {
        public bool Cancelled { get; set; }
        public Exception Error { get; set; }
        public object Result { get; set; }
    }

    #endregion
}
