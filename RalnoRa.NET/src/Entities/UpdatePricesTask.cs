namespace RalnoRa.Entities
{
    using RalnoRa.Data;
    using RalnoRa.Data.Providers;
    using RalnoRa.Utils;

    /// <summary>
    /// Applies, on its execution date, the item prices scheduled under this task (table
    /// ItemTempPrices): each price line not marked Ignore replaces the item's net and retail price
    /// of that line, and a NewTax above zero becomes the item's tax. Lines for attribute
    /// combinations are not applied (only the item's own prices are). The task is then marked
    /// executed.
    /// </summary>
    public class UpdatePricesTask : ItemUpdateTask
    {
        protected override void UpdateItems(DbUniversal db, ItemProvider itemProvider)
        {
            foreach (ItemTempPrices prices in new ItemTempPricesProvider(db).GetAllFromTask(TaskGuid.ToString()))
            {
                if (prices.HasAttributes())
                {
                    Log.Write("UpdatePricesTask " + TaskGuid + ": prices of " + prices.ItemKeyId + " for attributes " + prices.ItemAttributeCode + " are not applied.");
                    continue;
                }

                ItemBE item = itemProvider.Get(prices.ItemKeyId);
                if (item == null)
                    continue;

                if (!prices.IgnorePrice1) { item.NetPrice1 = prices.NetPrice1; item.RetailPrice1 = prices.RetailPrice1; }
                if (!prices.IgnorePrice2) { item.NetPrice2 = prices.NetPrice2; item.RetailPrice2 = prices.RetailPrice2; }
                if (!prices.IgnorePrice3) { item.NetPrice3 = prices.NetPrice3; item.RetailPrice3 = prices.RetailPrice3; }
                if (!prices.IgnorePrice4) { item.NetPrice4 = prices.NetPrice4; item.RetailPrice4 = prices.RetailPrice4; }
                if (!prices.IgnorePrice5) { item.NetPrice5 = prices.NetPrice5; item.RetailPrice5 = prices.RetailPrice5; }
                if (prices.NewTax > 0)
                    item.Tax1 = prices.NewTax;

                itemProvider.Save(item, false);
            }
        }
    }
}
