using RalnoRa.Entities;
using System;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Helpers for telling other terminals on the network to refresh cached data.
    /// </summary>
    public static class DataSyncUtils
    {
        /// <summary>
        /// Envia uma mensagem para todas a máquinas ligadas na rede, para actualizarem uma determinada lista com valores da base de dados.
        /// </summary>
        public static void SendReloadDataListMessage(Type objectType)
        {    
            var packet = new ReloadDataListMessage() { ObjectType = objectType };
            var msg = packet.MakeDeliverable();
            // Sent once to the default sync client; the second argument is false, as shown.
            DataSync.DefaultClient.SendMessage(msg, false);
        }
    }
}
