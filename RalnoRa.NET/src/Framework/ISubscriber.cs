/*
 * Subscriber side: it has a key, lists the Types it follows, and its Update takes the same
 * parameters as IProvider.Notify.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Framework
{
    public interface ISubscriber
    {
        String SubscriberKey { get; }
        IEnumerable<Type> SubscribingTypes { get; }
        void Update(Type notifyingType, object entity, NotifyingAction action);
    }
}
