using System;
using System.Reflection;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// LAN sync: an EntityCheck message built the way a terminal sends it, received by
    /// DataSyncService and worked; the answer goes back through RalnoRa.Utils.DataSync.DefaultClient. The self
    /// address is held at 127.0.0.1, so nothing looks for the LAN.
    /// </summary>
    [Collection("IniFile")] // it sets GlobalVars and RalnoRa.Utils.DataSync.DefaultClient
    public class SyncMessagesTests : IDisposable
    {
        /// <summary>
        /// Takes the place of the TCP listener: Receive raises MessageReceived with the type
        /// NetworkSyncUtils reads from the text, and with the [EOM] end marker appended the way a
        /// message read from the network ends.
        /// </summary>
        private class Server : ISyncServer
        {
            public event ServerHandlers.MessageReceivedHandler MessageReceived;
            public event ServerHandlers.MobileMessageReceivedHandler MobileMessageReceived { add { } remove { } }
            public void Receive(string message) { MessageReceived(NetworkSyncUtils.GetMessageType(message), message + "[EOM]"); }
            public void StartListening() { }
            public void StopListening() { }
            public bool IsShuttingDown() { return false; }
            public void Restart() { }
        }

        /// <summary>
        /// Records the last message instead of sending it; SendIndividualMessage also keeps the
        /// server it was addressed to, which the test reads back as To.
        /// </summary>
        private class Client : ISyncClient
        {
            public ServerIdentifier To;
            public DeliverableMessage Sent;
            public void SendMessage(DeliverableMessage message, bool asynchronous) { Sent = message; }
            public void SendIndividualMessage(ServerIdentifier server, DeliverableMessage message, bool asynchronous) { To = server; Sent = message; }
        }

        private readonly XConfigBE _oldConfig = GlobalVars.GlobalXConfigBE;

        public SyncMessagesTests()
        {
            // Only fills in a missing config, leaving one set by another test of the collection in
            // place; Dispose puts back whatever was there before.
            if (GlobalVars.GlobalXConfigBE == null)
                GlobalVars.GlobalXConfigBE = new XConfigBE { OtherConfigurations = new XConfigMisc() };
            // Writes the private static lanIp by reflection so the self address comes out as
            // loopback.
            typeof(NetworkSyncUtils).GetField("lanIp", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "127.0.0.1");
        }

        public void Dispose()
        {
            RalnoRa.Utils.DataSync.DefaultClient = null;
            GlobalVars.GlobalXConfigBE = _oldConfig;
        }

        [Fact]
        public void EntityCheckIsParsedWorkedAndAnswered()
        {
            var server = new Server();
            var client = new Client();
            // Set before the service runs, because the answer is sent through this static client
            // rather than one passed to the service.
            RalnoRa.Utils.DataSync.DefaultClient = client;
            var service = new DataSyncService(server);
            CheckEntityEditionArgs asked = null;
            // Setting InEdition to true is what makes the answer's Status true, which the last
            // assertion checks.
            service.CheckEntityEdition = (s, e) => { asked = e; e.InEdition = true; };
            var check = new EntityCheckMessage { EntityType = typeof(BarPricesBE), EntityKey = 42 };

            // The assertions that follow rely on the handling having finished by the time Receive
            // returns.
            server.Receive(check.MakeDeliverable().PrepMessage);

            Assert.Equal(typeof(BarPricesBE), asked.EntityType);
            Assert.Equal("42", asked.EntityKeyId);
            Assert.Equal("127.0.0.1", client.To.IP);
            var answer = EntityCheckResponseMessage.Parse(client.Sent.PrepMessage);
            Assert.Equal(check.Identifier, answer.MessageIdentifier);
            Assert.True(answer.Status);
        }

        [Fact]
        public void EntityCheckForATypeWithoutSyncerIsNotAnswered()
        {
            var server = new Server();
            var client = new Client();
            RalnoRa.Utils.DataSync.DefaultClient = client;
            // The service is kept only through its subscription to the server's event.
            new DataSyncService(server);

            // Entity serves as a type with no syncer, so the service drops the check and Sent
            // stays null.
            server.Receive(new EntityCheckMessage { EntityType = typeof(Entity), EntityKey = 1 }.MakeDeliverable().PrepMessage);

            Assert.Null(client.Sent);
        }
    }
}
