/*
 * Binds the salesman accumulated-total entity to the salesmanaccumulatedtotal table, giving only
 * the table and type names and inheriting the rest.
 */
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    [CloudSyncConfigMapping(typeof(Entities.SalesmanAccumulatedTotal), false, true)]
    public class SalesmanAccumulatedTotalCloudTableConfigProvider : AccumulatedTotalCloudTableConfigProviderBase<Entities.SalesmanAccumulatedTotal>
    {
        public override string TableName => "salesmanaccumulatedtotal";

        public override string TypeName => "SalesmanAccumulatedTotal";

    }
}
