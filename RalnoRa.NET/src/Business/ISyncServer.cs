using System;

namespace RalnoRa.Business
{
    /// <summary>
    /// A server that listens for the messages of the other terminals and of the mobile devices.
    /// </summary>
    public interface ISyncServer
    {
        event ServerHandlers.MessageReceivedHandler MessageReceived;
        event ServerHandlers.MobileMessageReceivedHandler MobileMessageReceived;

        void StartListening();
        void StopListening();
        Boolean IsShuttingDown();
        void Restart();
    }
}
