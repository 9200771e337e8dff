using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoRa.Framework
{
    /// <summary>
    /// The program-wide publisher of entity changes: attached subscribers hear of the changes of
    /// the types they subscribe to (a change that came from another terminal, for example).
    /// </summary>
    public static class SubscriberManager
    {
        private static readonly object _lock = new object();
        private static readonly List<ISubscriber> _subscribers = new List<ISubscriber>();

        /// <summary>
        /// A subscriber with the same key replaces the one attached before.
        /// </summary>
        public static void Attach(ISubscriber subscriber)
        {
            if (subscriber == null)
                return;
            lock (_lock)
            {
                _subscribers.RemoveAll(x => x.SubscriberKey == subscriber.SubscriberKey);
                _subscribers.Add(subscriber);
            }
        }

        public static void Detach(ISubscriber subscriber)
        {
            if (subscriber == null)
                return;
            lock (_lock)
            {
                _subscribers.RemoveAll(x => x.SubscriberKey == subscriber.SubscriberKey);
            }
        }

        /// <summary>
        /// Sends the change to every subscriber of notifyingType. A subscriber that fails is logged
        /// and the others still hear of it.
        /// </summary>
        public static void Notify(Type notifyingType, object entity, NotifyingAction action)
        {
            List<ISubscriber> subscribers;
            lock (_lock)
            {
                subscribers = _subscribers.Where(x => x.SubscribingTypes != null && x.SubscribingTypes.Contains(notifyingType)).ToList();
            }

            foreach (ISubscriber subscriber in subscribers)
            {
                try
                {
                    subscriber.Update(notifyingType, entity, action);
                }
                catch (Exception ex)
                {
                    Utils.Log.Write(ex);
                }
            }
        }
    }
}
