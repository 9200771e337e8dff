namespace RalnoRa.Entities
{
    using System;
    using System.ComponentModel;

    using RalnoRa.Data;
    using RalnoRa.Data.Providers;
    using RalnoRa.Utils;

    /// <summary>
    /// Applies, on its execution date, the item taxes scheduled under this task (table
    /// ItemTempTaxCodes): each item gets NewTaxCode as its tax and IsTaxIncluded as whether its
    /// prices include tax. The task is then marked executed.
    /// </summary>
    public class UpdateItemsTaxesTask : BaseAppTask
    {
        private bool _isExecuting;

        public override bool IsExecuting { get { return _isExecuting; } }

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

        private void Run()
        {
            _isExecuting = true;
            var db = Db.CurrentDatabase.Clone();
            try
            {
                var itemProvider = new ItemProvider(db);
                foreach (ItemTempTaxCode taxCode in new ItemTempTaxCodesProvider(db).GetAllFromTask(TaskGuid))
                {
                    ItemBE item = itemProvider.Get(taxCode.ItemKeyId);
                    if (item == null)
                        continue;

                    item.Tax1 = taxCode.NewTaxCode;
                    item.TaxInclude = taxCode.IsTaxIncluded;
                    itemProvider.Save(item, false);
                }
            }
            finally
            {
                // Marked executed even when an item fails, so the task is not run again on its own.
                Status = AppTaskStatus.Executed;
                new AppTaskProvider(db).SetStatus(TaskGuid.ToString(), Status);
                _isExecuting = false;
            }
        }
    }
}
