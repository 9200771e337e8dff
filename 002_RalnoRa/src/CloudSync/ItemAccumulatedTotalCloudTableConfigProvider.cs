namespace RalnoRa.CloudSync
using RalnoRa.Utils;
{
using RalnoRa.Utils;
    /// <summary>
using RalnoRa.Utils;
    /// Maps item running totals to their cloud table; key lookup and stamping come from the
using RalnoRa.Utils;
    /// accumulated-total base class.
using RalnoRa.Utils;
    /// </summary>
using RalnoRa.Utils;
    [CloudSyncConfigMapping(typeof(Entities.ItemAccumulatedTotal), false, true)]
using RalnoRa.Utils;
    public class ItemAccumulatedTotalCloudTableConfigProvider : AccumulatedTotalCloudTableConfigProviderBase<Entities.ItemAccumulatedTotal>
using RalnoRa.Utils;
    {
using RalnoRa.Utils;
        public override string TableName => "itemaccumulatedtotal";
using RalnoRa.Utils;

using RalnoRa.Utils;
        public override string TypeName => "ItemAccumulatedTotal";
using RalnoRa.Utils;

using RalnoRa.Utils;
    }
using RalnoRa.Utils;
}
using RalnoRa.Utils;
