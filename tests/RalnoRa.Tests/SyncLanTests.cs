using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// LAN sync over TCP on 127.0.0.1: this terminal's IPSyncServer (port 47490, its stored
    /// DefaultNetworkPort) under DataSyncService, as the start sets it going; a peer terminal whose
    /// own listener is 47491 sends through the program's IPSyncClient and gets the answer there.
    /// The self address is held at 127.0.0.1, so nothing looks for the LAN.
    /// </summary>
    [Collection("IniFile")] // it sets GlobalVars and the sync statics
    public class SyncLanTests : IDisposable
    {
        private readonly XConfigBE _oldConfig = GlobalVars.GlobalXConfigBE;
        private readonly int _oldPort = NetworkSyncUtils.Connection.PortToListen;
        private readonly TcpListener _peerInbox = new TcpListener(IPAddress.Loopback, 47491);
        private DataSyncService _service;

        public SyncLanTests()
        {
            GlobalVars.GlobalXConfigBE = new XConfigBE { OtherConfigurations = new XConfigMisc { DefaultNetworkPort = 47490 } };
            typeof(NetworkSyncUtils).GetField("lanIp", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "127.0.0.1");
            RalnoRa.Utils.DataSync.DefaultClient = null;
        }

        public void Dispose()
        {
            _service?.Stop();
            _peerInbox.Stop();
            RalnoRa.Utils.DataSync.DefaultClient = null;
            NetworkSyncUtils.Connection.PortToListen = _oldPort;
            typeof(NetworkSyncUtils).GetField("selfIdentifier", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            GlobalVars.GlobalXConfigBE = _oldConfig;
        }

        // The peer's listener: one message up to [EOM], answered MESSAGEOK as IPSyncServer does.
        private static string ReadOne(TcpListener listener)
        {
            using (var client = listener.AcceptTcpClient())
            {
                var stream = client.GetStream();
                var text = "";
                var buffer = new byte[256];
                int read;
                while (!text.EndsWith("[EOM]") && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    text += Encoding.ASCII.GetString(buffer, 0, read);
                var ok = Encoding.ASCII.GetBytes("MESSAGEOK");
                stream.Write(ok, 0, ok.Length);
                return text;
            }
        }

        [Fact]
        public void EntityCheckFromAPeerIsWorkedOnceAndAnsweredOverTcp()
        {
            // The peer terminal: its message names its own listener, 47491.
            NetworkSyncUtils.Connection.PortToListen = 47491;
            NetworkSyncUtils.MakeSelfIdentifier(true);
            var check = new EntityCheckMessage { EntityType = typeof(BarPricesBE), EntityKey = 42 };
            var sent = check.MakeDeliverable();
            _peerInbox.Start();
            var answer = Task.Run(() => ReadOne(_peerInbox));

            // This terminal.
            NetworkSyncUtils.Connection.PortToListen = 47490;
            NetworkSyncUtils.MakeSelfIdentifier(true);
            int asked = 0;
            _service = new DataSyncService(new IPSyncServer());
            _service.CheckEntityEdition = (s, e) => { asked++; e.InEdition = "42".Equals(e.EntityKeyId); };
            _service.Start();

            var to = new ServerIdentifier { IP = "127.0.0.1", Port = 47490 };
            var peerClient = new IPSyncClient();
            Assert.True(SpinWait.SpinUntil(() => { peerClient.SendIndividualMessage(to, sent, false); return asked > 0; }, 5000));
            Assert.True(answer.Wait(5000));
            var response = EntityCheckResponseMessage.Parse(answer.Result);
            Assert.Equal(check.Identifier, response.MessageIdentifier);
            Assert.True(response.Status);
            Assert.Equal(47490, response.ServerIdentity.Port);

            // The same message received again (sent twice) is not worked again.
            peerClient.SendIndividualMessage(to, sent, false);
            Assert.Equal(1, asked);
        }
    }
}
