/*
 * Binds the item-group accumulated-total entity to the itemgroupaccumulatedtotal table, giving
 * only the table and type names and inheriting the rest.
 */
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    [CloudSyncConfigMapping(typeof(Entities.ItemGroupAccumulatedTotal), false, true)]
    public class ItemGroupAccumulatedTotalCloudTableConfigProvider : AccumulatedTotalCloudTableConfigProviderBase<Entities.ItemGroupAccumulatedTotal>
    {
        public override string TableName => "itemgroupaccumulatedtotal";

        public override string TypeName => "ItemGroupAccumulatedTotal";
    }
}
