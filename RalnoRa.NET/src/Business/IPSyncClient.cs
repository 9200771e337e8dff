using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// The client side of IPSyncServer: opens a TCP connection to a terminal's listener, writes
    /// the message (which ends with [EOM]) and reads the listener's short answer (MESSAGEOK,
    /// NOTAUTHORIZED, an ADDEDBY message...).
    /// </summary>
    public class IPSyncClient : ISyncClient
    {
        private const int Timeout = 5000;

        /// <summary>
        /// Sends to every terminal in the list of listening servers; a failure towards one of them
        /// does not stop the others.
        /// </summary>
        public void SendMessage(DeliverableMessage message, bool asynchronous)
        {
            foreach (ServerIdentifier server in NetworkSyncUtils.Connection.GetCopyOfAvailableServerList())
            {
                SendIndividualMessage(server, message, asynchronous);
            }
        }

        /// <summary>
        /// Sends on the calling thread, or on a pool thread when asynchronous. Failures are only
        /// logged.
        /// </summary>
        public void SendIndividualMessage(ServerIdentifier server, DeliverableMessage message, bool asynchronous)
        {
            if (server == null || message == null)
            {
                return;
            }

            if (asynchronous)
            {
                Task.Run(() => Send(server, message));
            }
            else
            {
                Send(server, message);
            }
        }

        /// <summary>
        /// The answer of the listener, or null when it could not be reached.
        /// </summary>
        private string Send(ServerIdentifier server, DeliverableMessage message)
        {
            try
            {
                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.TCPClientSendingMessage, server.IP + ":" + server.Port + " " + message.PrepMessage);
                using (var client = new TcpClient())
                {
                    if (!client.ConnectAsync(server.IP, server.Port).Wait(Timeout))
                    {
                        throw new IOException("Connection to " + server.IP + ":" + server.Port + " timed out.");
                    }

                    client.SendTimeout = Timeout;
                    client.ReceiveTimeout = Timeout;
                    NetworkStream stream = client.GetStream();
                    byte[] data = Encoding.ASCII.GetBytes(message.PrepMessage);
                    stream.Write(data, 0, data.Length);

                    byte[] buffer = new byte[256];
                    int read = stream.Read(buffer, 0, buffer.Length);
                    return Encoding.ASCII.GetString(buffer, 0, read);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }
    }
}
