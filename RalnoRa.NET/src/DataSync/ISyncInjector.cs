/*
 * Single-method contract that accepts a SyncMessage through Inject.
 */
using RalnoRa.Entities;

namespace RalnoRa.DataSync
{
    public interface ISyncInjector
    {
        void Inject(SyncMessage message);
    }
}
