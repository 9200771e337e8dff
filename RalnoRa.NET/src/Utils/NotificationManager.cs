using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Keeps the live notifications of this session and hands each new or dismissed one to the
    /// registered clients (the notification panels).
    /// </summary>
    public static class NotificationManager
    {
        private static readonly object _lock = new object();
        private static readonly List<BaseNotification> _notifications = new List<BaseNotification>();
        private static readonly List<INotificationClient> _clients = new List<INotificationClient>();

        public static List<BaseNotification> Notifications
        {
            get
            {
                lock (_lock)
                {
                    return _notifications.ToList();
                }
            }
        }

        /// <summary>
        /// A new client first receives the notifications already alive.
        /// </summary>
        public static void Register(INotificationClient client)
        {
            if (client == null)
            {
                return;
            }
            List<BaseNotification> alive;
            lock (_lock)
            {
                if (_clients.Any(c => c.Id == client.Id))
                {
                    return;
                }
                _clients.Add(client);
                alive = _notifications.ToList();
            }
            foreach (BaseNotification notification in alive)
            {
                client.OnNewNotification(notification);
            }
        }

        public static void Unregister(INotificationClient client)
        {
            lock (_lock)
            {
                _clients.RemoveAll(c => c == client || (client != null && c.Id == client.Id));
            }
        }

        /// <summary>
        /// Adds the notification and tells every client; when it is dismissed the clients are told
        /// again and it is dropped.
        /// </summary>
        public static void Notify(BaseNotification notification)
        {
            if (notification == null)
            {
                return;
            }
            List<INotificationClient> clients;
            lock (_lock)
            {
                if (_notifications.Any(n => n.Id == notification.Id))
                {
                    return;
                }
                _notifications.Add(notification);
                clients = _clients.ToList();
            }
            notification.OnDismissNotification += OnDismissed;
            foreach (INotificationClient client in clients)
            {
                Deliver(() => client.OnNewNotification(notification));
            }
        }

        private static void OnDismissed(object sender, NotificationEventArgs e)
        {
            var notification = sender as BaseNotification;
            if (notification == null)
            {
                return;
            }
            notification.OnDismissNotification -= OnDismissed;
            List<INotificationClient> clients;
            lock (_lock)
            {
                _notifications.Remove(notification);
                clients = _clients.ToList();
            }
            foreach (INotificationClient client in clients)
            {
                Deliver(() => client.OnDismissNotification(notification));
            }
            Deliver(notification.NotificationDismissed);
        }

        /// <summary>
        /// A failing client is logged and does not stop the others.
        /// </summary>
        private static void Deliver(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }
    }
}
