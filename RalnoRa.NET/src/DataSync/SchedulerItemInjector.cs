/*
 * Refreshes the scheduler's items on any item sync message, ignoring the message content.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.DataSync
{
    public class SchedulerItemInjector : ISyncInjector
    {
        public void Inject(SyncMessage message)
        {
            SchedulerUtil.SyncScheduler(SchedulerRefresh.Items);
        }
    }
}
