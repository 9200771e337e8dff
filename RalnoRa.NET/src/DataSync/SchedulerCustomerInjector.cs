/*
 * Refreshes the scheduler's clients on any customer sync message, ignoring the message content.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;
namespace RalnoRa.DataSync
{
    public class SchedulerCustomerInjector : ISyncInjector
    {
        public void Inject(SyncMessage message)
        {
            SchedulerUtil.SyncScheduler(SchedulerRefresh.Clients);
        }
    }
}
