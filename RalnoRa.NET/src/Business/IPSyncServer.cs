/*
 * Runs a network sync listener as two background threads on one shared port: a UDP loop that
 * answers discovery broadcasts, and a TCP loop that reads framed messages and routes them.
 * StartListening picks a port that is free for both protocols. When that port is not the default,
 * it records the listener in the active listeners config, then starts both threads. StopListening
 * clears the static keepRunning flag that both loops poll, closes the sockets and removes this
 * terminal's config entries. Each TCP message is tried first as a membership message, then as a
 * mobile request, and otherwise is raised through MessageReceived once per message id. Unexpected
 * socket failures schedule a delayed restart unless shutdown is already under way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using System.IO;
using System.Net.NetworkInformation;
using System.Timers;

namespace RalnoRa.Business
{
    public class IPSyncServer : ISyncServer
    {
        /// <summary>
        /// Static, so every instance shares these sockets; StopListening stops them and sets them
        /// to null.
        /// </summary>
        static TcpListener server = null;
        static UdpClient broadcastServer = null;
        
        static Thread messageServerThread;
        static Thread broadcastServerThread;

        /// <summary>
        /// Polled by both loops and read by IsShuttingDown; clearing it lets each loop leave after
        /// its current pass.
        /// </summary>
        static Boolean keepRunning = true;
        /// <summary>
        /// Non-null only while a restart is pending, so Restart can tell whether one is already
        /// scheduled.
        /// </summary>
        System.Timers.Timer timer;

        /// <summary>
        /// Handlers are tried in order by ParsedAsMobile, and the first one returning true claims
        /// the message.
        /// </summary>
        static List<ServerHandlers.MobileMessageReceivedExternalHandler> _externalMobileMessageHandlers = null;
        public event ServerHandlers.MessageReceivedHandler MessageReceived;
        public event ServerHandlers.MobileMessageReceivedHandler MobileMessageReceived;

        /// <summary>
        /// Creates the list on first use; adding the same delegate twice makes it run twice per
        /// message.
        /// </summary>
        public static void AddExternalListener(ServerHandlers.MobileMessageReceivedExternalHandler listenerDelegate)
        {
            if (_externalMobileMessageHandlers == null)
            {
                _externalMobileMessageHandlers = new List<ServerHandlers.MobileMessageReceivedExternalHandler>();
            }
            _externalMobileMessageHandlers.Add(listenerDelegate);
        }

        /// <summary>
        /// Polls Available instead of blocking in Receive, so the loop sees keepRunning change
        /// within about one 10 ms sleep.
        /// </summary>
        private void ListenToBroadcast()
        {
            try
            {
                broadcastServer = new UdpClient(NetworkSyncUtils.Connection.PortToListen);
                IPEndPoint anyIpEndpoint = new IPEndPoint(IPAddress.Any, NetworkSyncUtils.Connection.PortToListen);
                while (keepRunning)
                {
                    // With nothing queued, the message becomes an empty string, so no prefix
                    // matches and the pass only sleeps.
                    Byte[] receiveBytes = new Byte[0];
                    if (keepRunning && broadcastServer.Available > 0)
                    {
                        // Receive overwrites anyIpEndpoint with the sender's address, which the
                        // catch block below uses to reply.
                        receiveBytes = broadcastServer.Receive(ref anyIpEndpoint);
                    }
                    String message = Encoding.ASCII.GetString(receiveBytes, 0, receiveBytes.Length);

                    if (receiveBytes.Length > 0) {
                        NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.ReceivedDataThroughBroadcastService, message);
                    }

                    try
                    {
                        // Mobile printer and kitchen announcements are ignored here; only the
                        // plain ADDME[NP] form is handled.
                        if (!message.StartsWith("MOBILEPRINTERADDME[NP]") && !message.StartsWith("ADDMEKITCHEN[NP]"))
                        {
                            if (message.StartsWith("ADDME[NP]"))
                            {
                                AddMeMessage addMeMessage = AddMeMessage.Parse(message);
                                // A validated sender is registered and answered; an identifier
                                // flagged as a terminal clone is told to shut down; any other
                                // sender gets no reply.
                                if (NetworkSyncUtils.ValidateServer(addMeMessage.Identifier))
                                {
                                    NetworkSyncUtils.Connection.AddListeningServerFromAddMeMessage(addMeMessage);
                                    SendResponse(addMeMessage.Identifier, new AddMeResponseMessage());
                                }
                                else if (NetworkSyncUtils.IsTerminalClone(addMeMessage.Identifier))
                                {
                                    SendResponse(addMeMessage.Identifier, new KillYourselfMessage());
                                }
                            }
                        }
                        
                        
                    }
                    catch (Exception ex)
                    {
                        NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.BroadcastServiceThrownException, ex.Message);
                        String[] networkAddress = anyIpEndpoint.ToString().Split(':');
                        ServerIdentifier serverIdentifier = new ServerIdentifier();
                        serverIdentifier.IP = networkAddress[0];
                        if (networkAddress.Length > 1)
                        {
                            serverIdentifier.Port = Convert.ToInt32(networkAddress[1]);
                        }
                        IPSyncClient ipSyncClient = new IPSyncClient();
                        ipSyncClient.SendIndividualMessage(serverIdentifier, new AddMeMessage().MakeDeliverable(), false);
                    }

                    Thread.Sleep(10);
                }
            }
            catch (SocketException ex)
            {
                // A WSACancelBlockingCall error comes from closing the socket during a blocking
                // call, as StopListening does, so it is neither logged nor restarted.
                if (!ex.Message.Contains("WSACancelBlockingCall"))
                {
                    NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.BroadcastServiceThrownException, ex.Message);
                    Log.Write("BroadcastSocketError: " + ex.SocketErrorCode.ToString());
                    Log.Write(ex);
                    RestartIfNotShuttingDown();
                }
            }
            catch (Exception ex)
            {
                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.BroadcastServiceThrownException, ex.Message);
                Log.Write(ex);
                RestartIfNotShuttingDown();
            }
        }

        /// <summary>
        /// Sends the reply as a separate outgoing message through IPSyncClient rather than on the
        /// connection it answers.
        /// </summary>
        private static void SendResponse(ServerIdentifier serverId, INetworkMessage replyMessage)
        {
            new IPSyncClient().SendIndividualMessage(serverId, replyMessage.MakeDeliverable(), false);
        }

        /// <summary>
        /// Handles membership messages and returns true when the message was one, so the caller
        /// stops routing it. This includes unauthorized ADDME and ADDEDBY messages, which are still
        /// answered with NOTAUTHORIZED. REMOVEME writes no reply at all.
        /// </summary>
        private Boolean ParsedAsInternal(TcpClient client, NetworkStream stream, String message)
        {
            // Every branch that writes a reply assigns this first, so the initial value is never
            // sent.
            String reply = "MESSAGEERROR";
            if (message.StartsWith("REMOVEME"))
            {
                NetworkSyncUtils.Connection.RemoveListeningServerFromIPString(client.Client.RemoteEndPoint.ToString().Split(':')[0], NetworkSyncUtils.GetTerminalId(message));
                return true;
            }
            else if (message.StartsWith("ADDME"))
            {
                AddMeMessage addMeMessage = AddMeMessage.Parse(message);
                if (NetworkSyncUtils.ValidateServer(addMeMessage.Identifier))
                {
                    NetworkSyncUtils.Connection.AddListeningServerFromAddMeMessage(addMeMessage);
                    AddMeResponseMessage responseMessage = new AddMeResponseMessage();
                    reply = responseMessage.MakeDeliverable().PrepMessage;
                    Byte[] d = Encoding.ASCII.GetBytes(reply);
                    stream.Write(d, 0, d.Length);
                }
                else
                {
                    reply = "NOTAUTHORIZED";
                    Byte[] d = Encoding.ASCII.GetBytes(reply);
                    stream.Write(d, 0, d.Length);
                }
                return true;
            }
            else if (message.StartsWith("ADDEDBY"))
            {
                AddMeResponseMessage addMeResponseMessage = AddMeResponseMessage.Parse(message);
                if (NetworkSyncUtils.ValidateServer(addMeResponseMessage.Identifier))
                {
                    NetworkSyncUtils.Connection.AddListeningServerFromAddMeResponseMessage(addMeResponseMessage);
                    reply = "MESSAGEOK";
                    Byte[] d = Encoding.ASCII.GetBytes(reply);
                    stream.Write(d, 0, d.Length);
                }
                else
                {
                    reply = "NOTAUTHORIZED";
                    Byte[] d = Encoding.ASCII.GetBytes(reply);
                    stream.Write(d, 0, d.Length);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// GETDATALIST and POSTINVENTORY are claimed even when nothing subscribes; the handler gets
        /// the stream so it can write its own reply.
        /// </summary>
        private Boolean ParsedAsMobile(NetworkStream stream, String message)
        {
            if (message.StartsWith("GETDATALIST") || message.StartsWith("POSTINVENTORY"))
            {
                Type msgType = NetworkSyncUtils.GetMessageType(message);
                if (MobileMessageReceived != null)
                {
                    MobileMessageReceived(msgType, message, stream);
                }
                return true;
            }
            else if (_externalMobileMessageHandlers != null && _externalMobileMessageHandlers.Count > 0)
            {
                for (int h = 0; h < _externalMobileMessageHandlers.Count; h++)
                {
                    if (_externalMobileMessageHandlers[h](message, stream))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Binds to the detected local IPv4 address, or to the configured one when advanced network
        /// configuration is on. It also starts the id queue that ReceiveNewMessage uses to drop
        /// repeated messages.
        /// </summary>
        private void ListenToMessages()
        {
            try
            {
                Int32 port = NetworkSyncUtils.Connection.PortToListen;
                String localAddr = NetworkSyncUtils.GetRealLocalIPV4(false);
                if (GlobalVars.GlobalXConfigBE.OtherConfigurations.UsingAdvancedNetworkConfiguration)
                {
                    localAddr = NetworkSyncUtils.GetIPAddressFromConfig();
                }
                server = new TcpListener(IPAddress.Parse(localAddr), port);
                server.Start();

                NetworkMessageUtils.MessageIdentificationQueue.Ttl = 5000;
                NetworkMessageUtils.MessageIdentificationQueue.Start();
                
                // This 256-byte buffer is reused for every client, so longer messages arrive over
                // several reads and are joined below.
                Byte[] bytes = new Byte[256];
                String data = null;

                while (keepRunning)
                {
                    TcpClient client = null;
                    // Checks Pending first so AcceptTcpClient never blocks and the loop can notice
                    // shutdown.
                    if (keepRunning && server.Pending())
                    {
                        client = server.AcceptTcpClient();

                        data = "";

                        NetworkStream stream = client.GetStream();

                        int i;
                        String received = "MESSAGEERROR";
                        String internalCompleteMessage = "";

                        try
                        {
                            // Reads until the peer closes the connection (Read returns 0).
                            // Dispatch happens once the joined text ends with [EOM], so chunks
                            // "AB[E" and "OM]" together complete one message.
                            while ((i = stream.Read(bytes, 0, bytes.Length)) != 0)
                            {
                                data = Encoding.ASCII.GetString(bytes, 0, i);

                                if (data != "")
                                {
                                    internalCompleteMessage += data;
                                }
                                
                                if (internalCompleteMessage.EndsWith("[EOM]"))
                                {
                                    NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.DirectMessageReceived, internalCompleteMessage);

                                    Boolean parsed = ParsedAsInternal(client, stream, internalCompleteMessage);
                                    if (!parsed)
                                    {
                                        parsed = ParsedAsMobile(stream, internalCompleteMessage);
                                    }

                                    // Only this generic path clears the buffer, so a following
                                    // message on the same connection starts fresh. MESSAGEOK is
                                    // sent even when ReceiveNewMessage drops the message as a
                                    // repeat.
                                    if (!parsed)
                                    {
                                        ReceiveNewMessage(internalCompleteMessage);
                                        data = "";
                                        internalCompleteMessage = "";

                                        //Send back
                                        received = "MESSAGEOK";
                                        Byte[] msg = Encoding.ASCII.GetBytes(received);
                                        stream.Write(msg, 0, msg.Length);
                                    }
                                }
                            }
                        }
                        catch (IOException)
                        {
                            // A read or write failure unregisters the peer by its IP, passing
                            // terminal id 0.
                            NetworkSyncUtils.Connection.RemoveListeningServerFromIPString(client.Client.RemoteEndPoint.ToString().Split(':')[0], 0);
                        }
                        // The client is closed only while it still reports being connected.
                        if (client?.Connected == true)
                        {
                            client.Close();
                        }
                    }
                    Thread.Sleep(10);
                }

            }
            catch (SocketException ex)
            {
                if (!ex.Message.Contains("WSACancelBlockingCall"))
                {
                    NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.TCPServiceThrownException, ex.Message);
                    Log.Write("SocketError: " + ex.SocketErrorCode.ToString());
                    Log.Write(ex);
                    RestartIfNotShuttingDown();
                }
            }
            catch (ThreadAbortException)
            {
                // We're running a long polling routine in the background and never terminating the thread results in an incredibly long shutdown process. So we stop it abruptly, and ignore the exception.
            }
            catch (Exception ex)
            {
                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.TCPServiceThrownException, ex.Message);
                Log.Write(ex);
                RestartIfNotShuttingDown();
            }
        }

        /// <summary>
        /// Increments the port until the same number is free for both UDP and TCP, for example 9000
        /// taken gives 9001. The value stays in Connection.PortToListen, so a later restart
        /// searches from there. A non-default port is saved with this terminal's address, and
        /// config errors are ignored.
        /// </summary>
        public void StartListening()
        {
            // Let's check if the port is available, and let's find the next available one
            while (!NetworkSyncUtils.CheckAvailableUdpPort(NetworkSyncUtils.Connection.PortToListen) || !NetworkSyncUtils.CheckAvailableTcpPort(NetworkSyncUtils.Connection.PortToListen))
            {
                NetworkSyncUtils.Connection.PortToListen++;
            }

            if (NetworkSyncUtils.Connection.PortToListen != GlobalVars.GlobalXConfigBE.OtherConfigurations.DefaultNetworkPort)
            {
                SyncListener listener = new SyncListener();
                if (GlobalVars.GlobalXConfigBE.OtherConfigurations.UsingAdvancedNetworkConfiguration)
                {
                    listener.IPAddress = NetworkSyncUtils.GetIPAddressFromConfig();
                }
                else
                {
                    listener.IPAddress = NetworkSyncUtils.GetRealLocalIPV4(false);
                }
                listener.Port = NetworkSyncUtils.Connection.PortToListen;
                listener.Terminal = IniFile.Terminal;
                ActiveSyncListenersConfig config = new ActiveSyncListenersConfig();
                ConfigProvider provider = new ConfigProvider();
                try
                {
                    provider.Get(config);
                    config.ActiveListeners.Add(listener);
                    provider.Save(config);
                }
                catch { }
            }

            // Set before the threads start so a flag left false by an earlier stop does not end
            // the new loops at once.
            keepRunning = true;
            broadcastServerThread = new Thread(() => ListenToBroadcast());
            messageServerThread = new Thread(() => ListenToMessages());

            broadcastServerThread.Start();
            messageServerThread.Start();

        }

        /// <summary>
        /// Clears the flag before closing the sockets, so any loop interrupted by the close is
        /// already marked as shutting down and does not restart. Removes every config entry for
        /// this terminal, not just the one this start added.
        /// </summary>
        public void StopListening()
        {
            keepRunning = false;
            NetworkMessageUtils.MessageIdentificationQueue.Stop();
            
            // The flag was just cleared, so this logs the negation of IsShuttingDown, which is
            // "False".
            NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.TCPServiceIsShuttingDown, Convert.ToString(!IsShuttingDown()));
            
            if (server != null)
            {
                server.Stop();
                server = null;
            }

            if (broadcastServer != null)
            {
                broadcastServer.Close();
                broadcastServer = null;
            }

            ActiveSyncListenersConfig config = new ActiveSyncListenersConfig();
            ConfigProvider provider = new ConfigProvider();
            try
            {
                provider.Get(config);
                config.ActiveListeners.RemoveAll(l => l.Terminal == IniFile.Terminal);
                provider.Save(config);
            }
            catch { }


        }



        public Boolean IsShuttingDown()
        {
            return !keepRunning;
        }

        /// <summary>
        /// Schedules one stop and start after 5000 ms; the null check stops repeated failures
        /// during the wait from queuing more restarts. The failing listener thread returns after
        /// calling this, so the Joins in the handler can finish. The Joins make sure the old loops
        /// have exited before new threads reuse the static sockets.
        /// </summary>
        public void Restart()
        {

            Log.Write("Network sync is trying to restart...");

            if (timer == null)
            {
                timer = new System.Timers.Timer();
                timer.AutoReset = false;
                timer.Interval = 5000;
                timer.Elapsed += delegate
                {
                    if (keepRunning)
                    {
                        StopListening();
                    }
                    broadcastServerThread?.Join();
                    messageServerThread?.Join();
                    StartListening();
                    Log.Write("Network sync has restarted...");
                    timer = null;
                };
                timer.Start();
            }

        }

        /// <summary>
        /// Skips the restart when StopListening has already cleared the flag, so a deliberate stop
        /// is not undone.
        /// </summary>
        private void RestartIfNotShuttingDown()
        {
            if (!IsShuttingDown())
            {
                Restart();
            }
        }
        /// <summary>
        /// Raises each message id only once while the queue still holds it; later copies are
        /// dropped without notice.
        /// </summary>
        private void ReceiveNewMessage(String message)
        {
            Guid messageId = NetworkSyncUtils.GetMessageId(message);
            if (!NetworkMessageUtils.MessageIdentificationQueue.Contains(messageId))
            {
                Type msgType = NetworkSyncUtils.GetMessageType(message);
                NetworkMessageUtils.MessageIdentificationQueue.Add(messageId);
                if (MessageReceived != null)
                {
                    MessageReceived(msgType, message);
                }
            }
        }
    }
}
