/*
 * Runs queued actions on BackgroundWorker threads, at most maxCapacity at once, and holds back any
 * action whose DependsOn ids are not all in the completed set. AddAction either starts an action
 * at once or parks it in the waiting queue. Each finished worker records the action's id, counts
 * it and starts one ready waiting action. All shared state is guarded by _lock, which a worker
 * releases only while its action body runs. When the finished count reaches CountAllActions,
 * AllActionsCompleted reports the collected error messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace RalnoRa.Framework
{
    public class MultiBackgroundActions
    { 
        /// <summary>
        /// Limit on _actions.Count; with 0 or less no action ever starts, since every start checks
        /// the count against it.
        /// </summary>
        private int _maxCapacity;
        private bool _supportCancelation;
        /// <summary>
        /// Total the caller expects; AllActionsCompleted fires only when _count equals it, so set
        /// it before the last action finishes.
        /// </summary>
        private int _countAllActions;
        /// <summary>
        /// Number of workers whose action ran or threw; it feeds the currentAction number of both
        /// progress events.
        /// </summary>
        private int _count;
        object _lock = new object();
        /// <summary>
        /// Only its size is used: a finishing worker dequeues the head, whichever action that is.
        /// </summary>
        Queue<MyAction> _actions = new Queue<MyAction>();
        Queue<MyAction> _waitingActions = new Queue<MyAction>();
        List<String> _errors = new List<String>();
        /// <summary>
        /// Ids of actions that ran without throwing; a failed action's id is never added, so
        /// actions depending on it stay waiting.
        /// </summary>
        HashSet<string> _idsCompleted = new HashSet<string>();
        public event EventHandler<BackgroundActionStartedArgs> BackgroundActionStarted;
        public event EventHandler<BackgroundActionCompletedArgs> BackgroundActionCompleted;
        public event EventHandler<MultiBackgroundActionsErrorsEventArgs> AllActionsCompleted;

        public MultiBackgroundActions(int maxCapacity)
        {
            _maxCapacity = maxCapacity;
        }

        public bool SupportCancelation
        {
            get { return _supportCancelation; }
            set { _supportCancelation = value; }
        }

        public int CountAllActions
        {
            get { return _countAllActions; }
            set { _countAllActions = value; }
        }

        public int ActionCount
        {
            get { return _actions.Count; }
        }

        /// <summary>
        /// Wraps the delegate and parameter in a MyAction&lt;T&gt; and applies the same
        /// start-or-wait rule as the other overload.
        /// </summary>
        public void AddAction<T>(Action<T> action,  T parameter, string description = "")
        {
            lock (_lock)
            {
                MyAction<T> toStart = new MyAction<T>() { Action = action, Parameter = parameter, Description = description };
                bool depends = true;
                if (toStart.DependsOn != null)
                {
                    depends = AllFinish(toStart.DependsOn);
                }
                // Starts now only if there is a free slot and every dependency is done; otherwise
                // the action waits for a later worker to finish.
                if (_actions.Count < _maxCapacity)
                {
                    if (depends)
                    {
                        _actions.Enqueue(toStart);
                        // The action is enqueued before it starts, so _actions counts it while it
                        // runs.
                        RunAction(toStart);
                    }
                    else
                    {
                        _waitingActions.Enqueue(toStart);
                    }
                }
                else
                {
                    _waitingActions.Enqueue(toStart);
                }
            }
        }

        public void AddAction<T>(MyAction<T> action)
        {
            lock (_lock)
            {
                bool depends = true;
                if (action.DependsOn != null)
                {
                    depends = AllFinish(action.DependsOn);
                }
                if (_actions.Count < _maxCapacity)
                {
                    if (depends)
                    {
                        _actions.Enqueue(action);
                        RunAction(action);
                    }
                    else
                    {
                        _waitingActions.Enqueue(action);
                    }
                }
                else
                {
                    _waitingActions.Enqueue(action);
                }
            }
        }

        /// <summary>
        /// Returns true for a null or empty list; with completed ids {a, b}, [a, b] gives true and
        /// [a, c] gives false.
        /// </summary>
        private bool AllFinish(List<String> dependsOn)
        {
            if (dependsOn != null)
            {
                bool all = true;

                foreach (var toFind in dependsOn)
                {
                    if (!_idsCompleted.Contains(toFind))
                    {
                        all = false;
                        break;
                    }
                }
                return all;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Rotates the waiting queue once, taking the first ready action and re-enqueueing the rest
        /// in order, so [A not ready, B, C] returns B and leaves [A, C]. Returns null when none is
        /// ready.
        /// </summary>
        private MyAction TakeReadyWaitingAction()
        {
            MyAction ready = null;
            int waiting = _waitingActions.Count;
            for (int i = 0; i < waiting; i++)
            {
                var candidate = _waitingActions.Dequeue();
                if (ready == null && AllFinish(candidate.DependsOn))
                {
                    ready = candidate;
                }
                else
                {
                    _waitingActions.Enqueue(candidate);
                }
            }
            return ready;
        }

        /// <summary>
        /// Each action gets its own BackgroundWorker; OnDoWork runs on a thread-pool thread and
        /// OnWorkerCompleted runs after it.
        /// </summary>
        private void RunAction(MyAction action)
        {
            BackgroundWorker q = new BackgroundWorker();
            q.WorkerSupportsCancellation = false;
            q.DoWork += OnDoWork;
            q.RunWorkerCompleted += OnWorkerCompleted;
            q.RunWorkerAsync(action);
        }

        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            // The bookkeeping runs inside the lock and the action itself outside it, so up to
            // maxCapacity actions run at the same time.
            lock (_lock)
            {
                // Takes the action passed to this worker; _actions only counts the running ones.
                var toRun = (MyAction)e.Argument;
                // Unmet dependencies put the action back in the waiting queue; setting Cancel
                // makes OnWorkerCompleted skip both the id and the count.
                if (toRun.DependsOn != null && !AllFinish(toRun.DependsOn))
                {
                    _actions.Dequeue();
                    _waitingActions.Enqueue(toRun);
                    e.Cancel = true;
                }
                else
                {
                    // Reports _count, the number already finished, not this action's position; two
                    // actions started before any has finished both report 0.
                    OnBackgroundActionStarted(_count, toRun.Description, _countAllActions);
                    try
                    {
                        // Releasing the lock lets other workers and completion handlers proceed
                        // while the body runs; the finally re-enters it so the enclosing lock
                        // statement's exit stays matched even when the body throws.
                        Monitor.Exit(_lock);
                        try
                        {
                            toRun.Invoke();
                        }
                        finally
                        {
                            Monitor.Enter(_lock);
                        }
                        _actions.Dequeue();
                        // Result is set only on success, so OnWorkerCompleted records the id only
                        // for actions that did not throw.
                        e.Result = toRun;
                    }
                    catch (Exception ex)
                    {
                        _errors.Add(ex.Message);
                        _actions.Dequeue();
                    }
                    // Raised before OnWorkerCompleted increments _count, so the number sent does
                    // not yet include this action.
                    OnBackgroundActionCompleted(_count, _countAllActions);
                }
            }
        }

        void OnBackgroundActionCompleted(int currentAction, int count)
        {
            if (BackgroundActionCompleted != null)
            {
                BackgroundActionCompleted(this, new BackgroundActionCompletedArgs(currentAction, count));
            }
        }

        void OnBackgroundActionStarted(int currentAction, string description, int count)
        {
            if (BackgroundActionStarted != null)
            {
                BackgroundActionStarted(this, new BackgroundActionStartedArgs(currentAction, description,count));
            }
        }

        void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (_lock)
            {
                if (sender is BackgroundWorker)
                {
                    if(!e.Cancelled && e.Result != null && e.Result is MyAction)
                    {
                         var done = (MyAction)e.Result;
                        if (!_idsCompleted.Contains(done.Id))
                        {
                            _idsCompleted.Add(done.Id);
                        }
                    }
                    // Counts every worker whose action ran or failed, but not one that was put
                    // back.
                    if (!e.Cancelled)
                        _count++;
                    // Each finished worker starts at most one waiting action whose dependencies
                    // are met, the first in FIFO order.
                    if(_waitingActions.Count > 0 && _actions.Count < _maxCapacity)
                    {
                        var toStart = TakeReadyWaitingAction();
                        if (toStart != null)
                        {
                            _actions.Enqueue(toStart);
                            RunAction(toStart);
                        }
                    }
  
                    // Equality, not at-least: with CountAllActions left at 0 the event never
                    // fires, and it fires once when the count reaches the set total.
                    if (_count == _countAllActions)
                    {
                        if (AllActionsCompleted != null)
                        {
                            MultiBackgroundActionsErrorsEventArgs args = new MultiBackgroundActionsErrorsEventArgs();
                            args.Errors = _errors;
                            AllActionsCompleted(this, args);
                        }
                    }
                    ((BackgroundWorker)sender).Dispose();
                }
            }
        }
    }

    public class MultiBackgroundActionsErrorsEventArgs : EventArgs
    {
        public List<string> Errors { get; set; }
    }
}
