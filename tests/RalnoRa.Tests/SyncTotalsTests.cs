using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RalnoRa.CloudSync;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.HostUpdater;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Cloud sync of the accumulated totals: the totals listener the start registers flags the day
    /// of a sale saved through SalesDocumentManager, the update manager recalculates the day (the
    /// lines' terminal among its keys) and the sync manager sends its totals to the cloud stand-in of stubs/CloudDashboard
    /// (listening where the test settings' CloudServerUri points).
    /// </summary>
    [Collection("IniFile")]
    public class SyncTotalsTests : DocsSalesDatabase
    {
        const int CloudPort = 47346;

        object Value(string sql, DateTime day)
        {
            return _db.ExecuteScalarCommand(sql, _db.CreateParameter("@p_day", day));
        }

        [Fact]
        public void DayOfASavedSaleIsRecalculatedAndItsTotalsSentToTheCloud()
        {
            var sale = NewSale(2);
            var listener = new AccumulatedTotalSalesDocumentOperationListener();
            DataOperationsManager.Register(listener);
            Assert.True(sale.Save());   // SalesDocumentProvider.Save gives the listener its notice
            listener.Unregister();
            var day = sale.CurrentDocument.CreateDate.Date;
            Assert.Equal(1, Convert.ToInt32(Value("select max(NeedUpdate) from cloudaccsync where SyncDate = @p_day;", day)));

            new AccumulatedTotalsUpdateManager().UpdateAllTotals(_db, true, false).Wait();
            Assert.Equal(sale.CurrentDocument.TotalAmount, Convert.ToDecimal(Value("select Total from terminalaccumulatedtotal where SyncDate = @p_day and TerminalId = 1;", day)));
            Assert.Equal(4, Convert.ToInt32(Value("select count(*) from cloudaccsync where SyncDate = @p_day and NeedSync = 1 and NeedUpdate = 0;", day)));

            new ConfigProvider(_db).Save(new TaltaNex { Account = "shop", Pass = "secret" });
            new AccumulatedTotalsSyncManager().SyncAction().Wait();    // no cloud yet: the day keeps its flags
            Assert.Equal(4, Convert.ToInt32(Value("select count(*) from cloudaccsync where SyncDate = @p_day and NeedSync = 1;", day)));

            var received = new List<string>();
            string[] Lines() { lock (received) return received.Where(l => l != null).ToArray(); }
            string standIn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CloudDashboardStandIn.exe");
            var cloud = Process.Start(new ProcessStartInfo("mono", $"\"{standIn}\" --port {CloudPort} --account shop --password secret")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true,
            });
            try
            {
                cloud.OutputDataReceived += (sender, e) => { lock (received) received.Add(e.Data); };
                cloud.ErrorDataReceived += (sender, e) => { lock (received) received.Add(e.Data); };
                cloud.BeginOutputReadLine();
                cloud.BeginErrorReadLine();
                for (int i = 0; i < 100 && !Lines().Any(l => l.Contains("listening")); i++)
                    Thread.Sleep(100);

                new AccumulatedTotalsSyncManager().SyncAction().Wait();

                Assert.Equal(0, Convert.ToInt32(Value("select count(*) from cloudaccsync where SyncDate = @p_day and NeedSync = 1;", day)));
                Thread.Sleep(200);
                var lines = Lines();
                int table = Array.FindIndex(lines, l => l.StartsWith("table TerminalAccumulatedTotal from shop: 1 rows"));
                Assert.True(table >= 0, string.Join("\n", lines));
                Assert.Contains(day.Year.ToString(), lines[table + 1]);
                Assert.Contains("| 24.600000 | 1 |", lines[table + 1]);   // the sale's total as profit, then terminal 1
            }
            finally
            {
                new ConfigProvider(_db).Save(new TaltaNex());
                if (!cloud.HasExited)
                    cloud.Kill();
                cloud.WaitForExit();
            }
        }
    }

    /// <summary>
    /// HostUpdaterEngine publishes this install's Web API address to the MyXD registry only for the
    /// stored Web API credentials of this licence's account. Every licence is invalid here, so the
    /// registry (MyXDRestServiceUri of the test settings, a bare listener standing for it) must
    /// hear nothing for the credentials of an account, nor for an empty user name.
    /// </summary>
    [Collection("Widgets")]
    public class SyncTotalsHostUpdaterTests
    {
        const int RegistryPort = 47348;
        readonly string _database;

        public SyncTotalsHostUpdaterTests(WidgetsDatabase database)
        {
            _database = database.Name;
        }

        [Fact]
        public void AddressIsNotPublishedForCredentialsOfAnotherLicence()
        {
            var registry = new TcpListener(IPAddress.Loopback, RegistryPort);
            registry.Start();
            var credential = new MyXDCredentials { CredentialId = "web-api", Username = "PT.12345", Password = "secret", Type = SmartConnectionType.XDService };
            try
            {
                // The start sets the publisher going with its other services: with no credentials stored, its timer only.
                Assert.Equal(0, DataBootTests.Boot(_database, 1, "status", out string output));
                Assert.NotNull(typeof(HostUpdaterEngine).GetField("_timer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));

                Assert.True(new MyXDCredentialsProvider().Save(credential, true));
                Assert.Equal("PT.12345", new MyXDCredentialsProvider().GetOfType(SmartConnectionType.XDService).Username);

                HostUpdaterEngine.Initialize();

                Assert.False(registry.Pending());

                credential.Username = "";   // what XDLicence.Number gives while no licence is loaded
                Assert.True(new MyXDCredentialsProvider().Save(credential, false));
                HostUpdaterEngine.Initialize();
                Assert.False(registry.Pending());
            }
            finally
            {
                new MyXDCredentialsProvider().Delete(credential);
                registry.Stop();
            }
        }
    }
}
