using RalnoRa.Entities;

namespace RalnoRa.DataSync
{
    /// <summary>Locked cards (table LockedCards) changed on another terminal.</summary>
    public class LockedCardsSynchronizer : StoredEntitySynchronizer<LockedCardsBE>
    {
    }
}
