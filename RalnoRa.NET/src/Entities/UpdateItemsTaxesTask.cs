namespace RalnoRa.Entities
{
    using RalnoRa.Data;
    using RalnoRa.Data.Providers;

    /// <summary>
    /// Applies, on its execution date, the item taxes scheduled under this task (table
    /// ItemTempTaxCodes): each item gets NewTaxCode as its tax and IsTaxIncluded as whether its
    /// prices include tax. The task is then marked executed.
    /// </summary>
    public class UpdateItemsTaxesTask : ItemUpdateTask
    {
        protected override void UpdateItems(DbUniversal db, ItemProvider itemProvider)
        {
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
    }
}
