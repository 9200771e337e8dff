using RalnoRa.Entities;

namespace RalnoRa.DataSync
{
    /// <summary>Bar prices changed on another terminal.</summary>
    public class BarPricesSynchronizer : StoredEntitySynchronizer<BarPricesBE>
    {
    }
}
