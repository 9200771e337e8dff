using RalnoRa.Entities;

namespace RalnoRa.DataSync
{
    /// <summary>Cancellation reasons changed on another terminal.</summary>
    public class ReasonsCancellationSynchronizer : StoredEntitySynchronizer<ReasonsCancellationBE>
    {
    }
}
