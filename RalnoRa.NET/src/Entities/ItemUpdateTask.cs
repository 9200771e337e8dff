namespace RalnoRa.Entities
{
    using System.ComponentModel;

    using RalnoRa.Data;
    using RalnoRa.Utils;

    /// <summary>
    /// A task that changes items on its execution date (UpdatePricesTask, UpdateItemsTaxesTask):
    /// it runs on the worker (or here, when the worker is busy or missing) on its own copy of the
    /// database, and is then marked executed.
    /// </summary>
    public abstract class ItemUpdateTask : BaseAppTask
    {
        private bool _isExecuting;

        public override bool IsExecuting { get { return _isExecuting; } }

        /// <summary>
        /// A one-off update: once run it is dropped, so a later start does not apply it again.
        /// </summary>
        public override bool IsPersistent { get { return false; } }

        public override void Execute(BackgroundWorker bw)
        {
            if (bw != null && !bw.IsBusy)
            {
                bw.DoWork += (sender, e) => Run();
                bw.RunWorkerAsync();
            }
            else
            {
                Run();
            }
        }

        /// <summary>
        /// Applies the lines scheduled under this task to the items, saving each changed item.
        /// </summary>
        protected abstract void UpdateItems(DbUniversal db, ItemProvider itemProvider);

        private void Run()
        {
            _isExecuting = true;
            var db = Db.CurrentDatabase.Clone();
            try
            {
                UpdateItems(db, new ItemProvider(db));
            }
            finally
            {
                // Marked executed even when an item or line fails, so the task is not run again on its own.
                Status = AppTaskStatus.Executed;
                new AppTaskProvider(db).SetStatus(TaskGuid.ToString(), Status);
                _isExecuting = false;
            }
        }
    }
}
