// Stand-in for StaTaskScheduler of the ParallelExtensionsExtras samples, which is not served as a
// package. Compiled into RalnoRa.NET (see its project file); only the members the code calls.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Threading.Tasks.Schedulers
{
    /// <summary>
    /// Runs tasks on a fixed number of single-threaded-apartment threads of its own, in the order
    /// they are queued.
    /// </summary>
    public sealed class StaTaskScheduler : TaskScheduler, IDisposable
    {
        private BlockingCollection<Task> _tasks = new BlockingCollection<Task>();
        private readonly List<Thread> _threads;

        public StaTaskScheduler(int numberOfThreads)
        {
            if (numberOfThreads < 1)
            {
                throw new ArgumentOutOfRangeException("numberOfThreads");
            }

            _threads = Enumerable.Range(0, numberOfThreads).Select(i =>
            {
                var thread = new Thread(() =>
                {
                    foreach (Task task in _tasks.GetConsumingEnumerable())
                    {
                        TryExecuteTask(task);
                    }
                });
                thread.IsBackground = true;
                try
                {
                    thread.SetApartmentState(ApartmentState.STA);
                }
                catch (PlatformNotSupportedException)
                {
                    // Apartments exist only on Windows; elsewhere the thread runs as it is.
                }
                return thread;
            }).ToList();

            _threads.ForEach(t => t.Start());
        }

        public override int MaximumConcurrencyLevel
        {
            get { return _threads.Count; }
        }

        protected override void QueueTask(Task task)
        {
            _tasks.Add(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return _tasks.ToArray();
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return Thread.CurrentThread.GetApartmentState() == ApartmentState.STA && TryExecuteTask(task);
        }

        /// <summary>
        /// Lets the queued tasks finish and stops the threads.
        /// </summary>
        public void Dispose()
        {
            if (_tasks != null)
            {
                _tasks.CompleteAdding();
                foreach (Thread thread in _threads)
                {
                    thread.Join();
                }
                _tasks.Dispose();
                _tasks = null;
            }
        }
    }
}
