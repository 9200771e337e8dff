/*
 * Refreshes the scheduler's appointments on any appointment sync message, ignoring the message
 * content.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.DataSync
{
    public class SchedulerAppointmentInjector : ISyncInjector
    {
        public void Inject(SyncMessage message)
        {
            SchedulerUtil.SyncScheduler(SchedulerRefresh.Appointments);
        }
    }
}
