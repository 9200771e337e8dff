using System;
using RalnoRa.Utils;

namespace RalnoRa.DataSync
{
    /// <summary>
    /// Tells the spa scheduler which of its lists to reload. The request is raised as a static
    /// event, so every open scheduler hears it whichever terminal or listener caused it.
    /// </summary>
    public static class SchedulerUtil
    {
        /// <summary>
        /// Raised with a null sender and the list to reload.
        /// </summary>
        public static event EventHandler<SchedulerRefresh> SchedulerRefreshRequested;

        /// <summary>
        /// A subscriber that throws is logged and does not stop the sync message that led here.
        /// </summary>
        public static void SyncScheduler(SchedulerRefresh refresh)
        {
            try
            {
                SchedulerRefreshRequested?.Invoke(null, refresh);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }
    }
}
