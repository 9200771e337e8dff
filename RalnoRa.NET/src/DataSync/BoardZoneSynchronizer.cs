using RalnoRa.Entities;

namespace RalnoRa.DataSync
{
    /// <summary>Board zones changed on another terminal.</summary>
    public class BoardZoneSynchronizer : StoredEntitySynchronizer<BoardZoneBE>
    {
    }
}
