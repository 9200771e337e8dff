using System;
using System.Collections.Generic;

namespace RalnoRa.Framework
{
    /// <summary>
    /// One job queued in MultiBackgroundActions. It runs only after every action named in
    /// DependsOn (by Id) has completed.
    /// </summary>
    public abstract class MyAction
    {
        private string _id = Guid.NewGuid().ToString();

        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Description { get; set; }

        public List<string> DependsOn { get; set; }

        public abstract void Invoke();
    }

    public class MyAction<T> : MyAction
    {
        public Action<T> Action { get; set; }

        public T Parameter { get; set; }

        public override void Invoke()
        {
            if (Action != null)
            {
                Action(Parameter);
            }
        }
    }

    public class BackgroundActionStartedArgs : EventArgs
    {
        public BackgroundActionStartedArgs(int currentAction, string description, int count)
        {
            CurrentAction = currentAction;
            Description = description;
            Count = count;
        }

        /// <summary>
        /// How many actions had finished when this one started.
        /// </summary>
        public int CurrentAction { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// The number of actions expected in all (CountAllActions).
        /// </summary>
        public int Count { get; private set; }
    }

    public class BackgroundActionCompletedArgs : EventArgs
    {
        public BackgroundActionCompletedArgs(int currentAction, int count)
        {
            CurrentAction = currentAction;
            Count = count;
        }

        public int CurrentAction { get; private set; }

        public int Count { get; private set; }
    }

    /// <summary>
    /// Sent with a view's request to be closed; a handler may set Cancel to keep it open.
    /// </summary>
    public class ViewClosureRequestEventArgs : EventArgs
    {
        public ViewClosureRequestEventArgs(string viewId)
        {
            ViewId = viewId;
        }

        public string ViewId { get; private set; }

        public bool Cancel { get; set; }
    }
}
