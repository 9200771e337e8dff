using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using RalnoRa.Business;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// The program's link with the other terminals: the client that sends to them (through the
    /// database or over the network, as XConfig's SyncType says), which synchroniser each entity
    /// type has (its DataSyncProvider attribute), and the replies to handhelds.
    /// </summary>
    public static class DataSync
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<Type, Type> _syncers = new Dictionary<Type, Type>();
        private static ISyncClient _defaultClient;

        /// <summary>
        /// SyncType 1 sends through the database, any other over the network. Chosen on first use.
        /// </summary>
        public static ISyncClient DefaultClient
        {
            get
            {
                lock (_lock)
                {
                    if (_defaultClient == null)
                    {
                        if (GlobalVars.GlobalXConfigBE != null && GlobalVars.GlobalXConfigBE.OtherConfigurations.SyncType == 1)
                        {
                            _defaultClient = new DatabaseSyncClient();
                        }
                        else
                        {
                            _defaultClient = new IPSyncClient();
                        }
                    }
                    return _defaultClient;
                }
            }
            set
            {
                lock (_lock)
                {
                    _defaultClient = value;
                }
            }
        }

        /// <summary>
        /// Reads the type's synchroniser from its DataSyncProvider attribute, once per type.
        /// </summary>
        public static void CheckAndFillSyncerDictionary(Type entityType)
        {
            if (entityType == null)
                return;

            lock (_lock)
            {
                if (_syncers.ContainsKey(entityType))
                    return;

                var provider = entityType.GetCustomAttributes(typeof(DataSyncProvider), true).OfType<DataSyncProvider>().FirstOrDefault();
                _syncers[entityType] = provider?.Type;
            }
        }

        /// <summary>
        /// The type's synchroniser, or null when it has none (or was not checked yet).
        /// </summary>
        public static Type GetSyncerTypeFor(Type entityType)
        {
            if (entityType == null)
                return null;

            lock (_lock)
            {
                Type syncer;
                return _syncers.TryGetValue(entityType, out syncer) ? syncer : null;
            }
        }

        /// <summary>
        /// Answers a handheld on the stream it wrote on: the reply as ASCII, as the sync server
        /// writes its own replies. A closed stream is logged.
        /// </summary>
        public static void sendResponse(NetworkStream stream, string message)
        {
            try
            {
                byte[] data = Encoding.ASCII.GetBytes(message ?? string.Empty);
                stream.Write(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }
    }
}
