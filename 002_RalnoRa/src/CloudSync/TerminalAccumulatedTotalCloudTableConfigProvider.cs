namespace RalnoRa.CloudSync
using RalnoRa.Utils;
{
using RalnoRa.Utils;
    /// <summary>
using RalnoRa.Utils;
    /// Maps terminal running totals; all behaviour beyond the two names comes from the
using RalnoRa.Utils;
    /// accumulated-total base class.
using RalnoRa.Utils;
    /// </summary>
using RalnoRa.Utils;
    [CloudSyncConfigMapping(typeof(Entities.TerminalAccumulatedTotal), false, true)]
using RalnoRa.Utils;
    public class TerminalAccumulatedTotalCloudTableConfigProvider : AccumulatedTotalCloudTableConfigProviderBase<Entities.TerminalAccumulatedTotal>
using RalnoRa.Utils;
    {
using RalnoRa.Utils;
        public override string TableName => "terminalaccumulatedtotal";
using RalnoRa.Utils;

using RalnoRa.Utils;
        public override string TypeName => "TerminalAccumulatedTotal";
using RalnoRa.Utils;

using RalnoRa.Utils;
    }
using RalnoRa.Utils;
}
using RalnoRa.Utils;
