/*
 * Refreshes the scheduler's users on any user sync message, ignoring the message content.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.DataSync
{
    public class SchedulerUserInjector : ISyncInjector
    {
        public void Inject(SyncMessage message)
        {
            SchedulerUtil.SyncScheduler(SchedulerRefresh.Users);
        }


    }


}
