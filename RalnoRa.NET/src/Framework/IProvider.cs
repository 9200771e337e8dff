/*
 * Publisher side of a subscriber pattern. It has a key, lists the Types it provides, keeps its
 * attached subscribers and notifies them of an entity action.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Framework
{
    public interface IProvider
    {
        String ProviderKey { get; }
        IEnumerable<Type> ProvidingTypes { get; }
        IList<ISubscriber> Subscribers { get; set; }
        void Notify(Type notifyingType, object entity, NotifyingAction action);
        void Attach(ISubscriber subscriber);
        void Detach(ISubscriber subscriber);
    }
}
