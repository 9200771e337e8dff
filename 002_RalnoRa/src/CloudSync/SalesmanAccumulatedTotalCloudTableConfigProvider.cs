namespace RalnoRa.CloudSync
using RalnoRa.Utils;
{
using RalnoRa.Utils;
    /// <summary>
using RalnoRa.Utils;
    /// Maps salesman running totals; all behaviour beyond the two names comes from the
using RalnoRa.Utils;
    /// accumulated-total base class.
using RalnoRa.Utils;
    /// </summary>
using RalnoRa.Utils;
    [CloudSyncConfigMapping(typeof(Entities.SalesmanAccumulatedTotal), false, true)]
using RalnoRa.Utils;
    public class SalesmanAccumulatedTotalCloudTableConfigProvider : AccumulatedTotalCloudTableConfigProviderBase<Entities.SalesmanAccumulatedTotal>
using RalnoRa.Utils;
    {
using RalnoRa.Utils;
        public override string TableName => "salesmanaccumulatedtotal";
using RalnoRa.Utils;

using RalnoRa.Utils;
        public override string TypeName => "SalesmanAccumulatedTotal";
using RalnoRa.Utils;

using RalnoRa.Utils;
    }
using RalnoRa.Utils;
}
using RalnoRa.Utils;
