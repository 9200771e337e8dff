namespace RalnoRa.CloudSync
using RalnoRa.Utils;
{
using RalnoRa.Utils;
    /// <summary>
using RalnoRa.Utils;
    /// Maps item group running totals; all behaviour beyond the two names comes from the
using RalnoRa.Utils;
    /// accumulated-total base class.
using RalnoRa.Utils;
    /// </summary>
using RalnoRa.Utils;
    [CloudSyncConfigMapping(typeof(Entities.ItemGroupAccumulatedTotal), false, true)]
using RalnoRa.Utils;
    public class ItemGroupAccumulatedTotalCloudTableConfigProvider : AccumulatedTotalCloudTableConfigProviderBase<Entities.ItemGroupAccumulatedTotal>
using RalnoRa.Utils;
    {
using RalnoRa.Utils;
        public override string TableName => "itemgroupaccumulatedtotal";
using RalnoRa.Utils;

using RalnoRa.Utils;
        public override string TypeName => "ItemGroupAccumulatedTotal";
using RalnoRa.Utils;
    }
using RalnoRa.Utils;
}
using RalnoRa.Utils;
