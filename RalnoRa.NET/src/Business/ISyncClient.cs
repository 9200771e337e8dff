using RalnoRa.Entities;

namespace RalnoRa.Business
{
    /// <summary>
    /// Sends messages to the other terminals: to one of them, or to every terminal known to be
    /// listening.
    /// </summary>
    public interface ISyncClient
    {
        void SendMessage(DeliverableMessage message, bool asynchronous);

        void SendIndividualMessage(ServerIdentifier server, DeliverableMessage message, bool asynchronous);
    }
}
