/*
 * Logs each incoming kitchen weight sync message and, only while the global receive flag is set,
 * forwards its notification to the global notifier.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Business;
using RalnoRa.Utils;

namespace RalnoRa.DataSync
{
    public class KitchenWeightNotificationInjector : ISyncInjector
    {
        public void Inject(SyncMessage message)
        {
            Console.WriteLine("Received KitchenWeight notification.Sync is:" + GlobalVars.KitchenWeightReceiveNotifications.ToString());
            if (GlobalVars.KitchenWeightReceiveNotifications)
            {
                // Any other object type casts to null, which is still forwarded.
                KitchenWeightNotification kitchenWeightNotification = message.Object as KitchenWeightNotification;
                GlobalVars.KitchenWeightNotify(this, kitchenWeightNotification);
            }

        }
    }
}
