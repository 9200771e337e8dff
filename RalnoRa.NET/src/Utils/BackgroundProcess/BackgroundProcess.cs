using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalnoRa.Utils.BackgroundProcess
{
    public enum ProcessStatus
    {
        Created = 0,
        Running = 1,
        Completed = 2,
        Cancelled = 3,
        Failed = 4,
    }

    /// <summary>
    /// A long job run on a worker thread, with the progress, log and cancellation a progress
    /// window shows. DoWork does the work; RunWorkerCompleted is called when it ends.
    /// </summary>
    public class BackgroundProcess
    {
        private readonly List<string> _log = new List<string>();
        private readonly object _lock = new object();
        private ProcessEventArgs _args;

        public BackgroundProcess()
        {
            Id = Guid.NewGuid();
        }

        public Guid Id { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProgressDescription { get; set; }
        public bool IsInfiniteProgressBar { get; set; }
        public bool AllowCancelation { get; set; }
        public bool AllowLog { get; set; }
        public int MaxProgress { get; set; }
        public int CurrentProgress { get; private set; }
        public bool ShowWindow { get; private set; }
        public ProcessStatus Status { get; private set; }

        public EventHandler<ProcessEventArgs> DoWork { get; set; }
        public EventHandler<ProcessCompletedEventArgs> RunWorkerCompleted { get; set; }

        /// <summary>
        /// Raised when the progress or the log changes.
        /// </summary>
        public event EventHandler ProgressChanged;

        public List<string> Log
        {
            get
            {
                lock (_lock)
                {
                    return _log.ToList();
                }
            }
        }

        public Task Start()
        {
            return Start(null, false);
        }

        /// <summary>
        /// Runs DoWork with the argument on a worker thread; a process already running is not
        /// started again.
        /// </summary>
        public Task Start(object argument, bool showWindow)
        {
            lock (_lock)
            {
                if (Status == ProcessStatus.Running)
                {
                    throw new InvalidOperationException("The process is already running.");
                }
                Status = ProcessStatus.Running;
                ShowWindow = showWindow;
                CurrentProgress = 0;
                _args = new ProcessEventArgs { Argument = argument, ShowWindow = showWindow };
            }

            ProcessEventArgs args = _args;
            return Task.Run(() =>
            {
                var completed = new ProcessCompletedEventArgs();
                try
                {
                    DoWork?.Invoke(this, args);
                    completed.Result = args.Result;
                    completed.Cancelled = args.Cancel || args.CancellationPending;
                    Status = completed.Cancelled ? ProcessStatus.Cancelled : ProcessStatus.Completed;
                }
                catch (Exception ex)
                {
                    completed.Error = ex;
                    Status = ProcessStatus.Failed;
                    AddLog(ex.Message);
                    RalnoRa.Utils.Log.Write(ex);
                }
                RunWorkerCompleted?.Invoke(this, completed);
            });
        }

        /// <summary>
        /// Asks the work to stop (it sees CancellationPending); ignored when cancelling is not
        /// allowed.
        /// </summary>
        public void Cancel()
        {
            if (AllowCancelation && _args != null)
            {
                _args.CancellationPending = true;
            }
        }

        public void AddLog(string line)
        {
            if (!AllowLog)
            {
                return;
            }
            lock (_lock)
            {
                _log.Add(line);
            }
            ProgressChanged?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateCurrentProcessValue(int value)
        {
            CurrentProgress = value;
            ProgressChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A registered process and when it was registered.
    /// </summary>
    public class BackgroundProcessItem
    {
        public BackgroundProcessItem(BackgroundProcess process)
        {
            Process = process;
            RegisteredAt = DateTime.Now;
        }

        public BackgroundProcess Process { get; private set; }

        public DateTime RegisteredAt { get; private set; }
    }

    /// <summary>
    /// The processes of this session, so a window can list them and a caller can see whether a
    /// job is already running.
    /// </summary>
    public static class BackgroundProcessManager
    {
        private static readonly ConcurrentBag<BackgroundProcessItem> _processes = new ConcurrentBag<BackgroundProcessItem>();

        public static event EventHandler<NewProcessRegisteredEventArgs> NewProcessRegistered;

        public static event EventHandler<ViewProgressRequestEventArgs> ViewProgressRequest;

        public static ConcurrentBag<BackgroundProcessItem> Processes
        {
            get { return _processes; }
        }

        public static void Register(BackgroundProcess process)
        {
            if (process == null || Exists(process.Id))
            {
                return;
            }
            _processes.Add(new BackgroundProcessItem(process));
            NewProcessRegistered?.Invoke(null, new NewProcessRegisteredEventArgs(process));
        }

        public static bool Exists(Guid id)
        {
            return _processes.Any(x => x.Process.Id == id);
        }

        public static BackgroundProcess GetProcess(Guid id)
        {
            var item = _processes.FirstOrDefault(x => x.Process.Id == id);
            return item == null ? null : item.Process;
        }

        /// <summary>
        /// Asks the host to show the progress of the registered processes.
        /// </summary>
        public static void ShowProgress()
        {
            ViewProgressRequest?.Invoke(null, new ViewProgressRequestEventArgs(_processes));
        }
    }
}
