using System;
using RalnoRa.Business;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Receives the messages other terminals send through a sync server and lets each do its
    /// work, with this service as the sender. Messages that ask whether an entity is being edited
    /// here (EntityCheckMessage) are answered through CheckEntityEdition, which the screens set.
    /// </summary>
    public class DataSyncService
    {
        private readonly ISyncServer _server;

        /// <summary>
        /// Asked whether the entity in the arguments is open for editing; sets InEdition.
        /// </summary>
        public EventHandler<CheckEntityEditionArgs> CheckEntityEdition;

        public DataSyncService(ISyncServer server)
        {
            _server = server;
            _server.MessageReceived += OnMessageReceived;
        }

        public void Start()
        {
            _server.StartListening();
        }

        public void Stop()
        {
            _server.StopListening();
        }

        /// <summary>
        /// Builds the message of the type its header names and runs it; a type that is not a
        /// network message, or a message that does not parse, is logged and dropped.
        /// </summary>
        private void OnMessageReceived(Type messageType, string message)
        {
            try
            {
                if (messageType == null || !typeof(INetworkMessage).IsAssignableFrom(messageType))
                {
                    Log.Write("Sync message of unknown type dropped: " + messageType);
                    return;
                }

                INetworkMessage parsed = ((INetworkMessage)Activator.CreateInstance(messageType)).ParseMessage(message);
                if (parsed != null)
                {
                    parsed.DoWork(this);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }
    }
}
