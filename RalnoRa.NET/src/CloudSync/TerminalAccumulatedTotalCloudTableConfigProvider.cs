/*
 * Binds the terminal accumulated-total entity to the terminalaccumulatedtotal table, giving only
 * the table and type names and inheriting the rest.
 */
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    [CloudSyncConfigMapping(typeof(Entities.TerminalAccumulatedTotal), false, true)]
    public class TerminalAccumulatedTotalCloudTableConfigProvider : AccumulatedTotalCloudTableConfigProviderBase<Entities.TerminalAccumulatedTotal>
    {
        public override string TableName => "terminalaccumulatedtotal";

        public override string TypeName => "TerminalAccumulatedTotal";

    }
}
