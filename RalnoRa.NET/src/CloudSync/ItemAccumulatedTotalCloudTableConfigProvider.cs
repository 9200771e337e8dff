/*
 * Binds the item accumulated-total entity to the itemaccumulatedtotal table, supplying only the
 * table and type names and inheriting all other behaviour.
 */
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    [CloudSyncConfigMapping(typeof(Entities.ItemAccumulatedTotal), false, true)]
    public class ItemAccumulatedTotalCloudTableConfigProvider : AccumulatedTotalCloudTableConfigProviderBase<Entities.ItemAccumulatedTotal>
    {
        public override string TableName => "itemaccumulatedtotal";

        public override string TypeName => "ItemAccumulatedTotal";

    }
}
