/*
 * Sync injector for mobile kitchen orders that reads the incoming message's object.
 */
using System;
using RalnoRa.Entities;

namespace RalnoRa.DataSync
{
    public class MobileKitchenOrderInjector : ISyncInjector
    {
        public void Inject(SyncMessage message)
        {
            object entity = message.Object;

        }
    }
}
