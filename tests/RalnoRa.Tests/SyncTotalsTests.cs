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
    /// Cloud sync of the accumulated totals (the widget tests' database): the totals listener the
    /// start registers flags the day of a saved sales document, the update manager recalculates the
    /// day and the sync manager sends its totals to the cloud stand-in of stubs/CloudDashboard
    /// (listening where the test settings' CloudServerUri points).
    /// </summary>
    [Collection("Widgets")]
    public class SyncTotalsTests
    {
        const int CloudPort = 47346;
        readonly DbUniversal _db;

        public SyncTotalsTests(WidgetsDatabase database)
        {
            _db = Db.CurrentDatabase;
        }

        object Value(string sql, DateTime day)
        {
            return _db.ExecuteScalarCommand(sql, _db.CreateParameter("@p_day", day));
        }

        [Fact]
        public void DayOfASavedSaleIsRecalculatedAndItsTotalsSentToTheCloud()
        {
            var day = new DateTime(2026, 4, 20);
            int type = Convert.ToInt32(_db.ExecuteScalarCommand("select Id from xconfigdocumentstypes where DocumentType = 0 and CashierFlow = 1 order by Id limit 1;"));
            _db.ExecuteCommand(
                "insert into documentsbodys (DocumentGuid, DocumentTypeId, Session, Shift, Terminal, NumDocCX, SaleZoneAreaObjectId, SerieId, Number, SessionDate, " +
                "CreationUserId, CreationDate, CloseUserId, EntityKeyId, ItemGroupId, TaxId, PaymentType, ItemType, ParentGuid, Quantity, RetailPrice, NetPrice, " +
                "CurrencyRate, Total, TotalAmount, TotalNetAmount, TotalTaxAmount, DiscountValue, PaymentDivisionDiscount, TaxValue) " +
                "values (uuid(), @p_type, 1, 1, 3, 1, 0, 1, 1, @p_date, 1, @p_date, 1, '0', 1, 1, 1, 0, '00000000-0000-0000-0000-000000000000', 2, 61.5, 50, " +
                "1, 123, 123, 100, 23, 0, 0, 23);",
                _db.CreateParameter("@p_type", type), _db.CreateParameter("@p_date", day.AddHours(10)));

            var listener = new AccumulatedTotalSalesDocumentOperationListener();
            DataOperationsManager.Register(listener);
            DataOperationsManager.OnCreate(new SalesDocument { CreateDate = day.AddHours(10) });   // the notice SalesDocumentProvider.Save gives
            listener.Unregister();
            Assert.Equal(1, Convert.ToInt32(Value("select max(NeedUpdate) from cloudaccsync where SyncDate = @p_day;", day)));

            new AccumulatedTotalsUpdateManager().UpdateAllTotals(_db, false, false).Wait();
            Assert.Equal(123m, Convert.ToDecimal(Value("select Total from terminalaccumulatedtotal where SyncDate = @p_day and TerminalId = 3;", day)));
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
                Assert.Contains("2026", lines[table + 1]);
                Assert.Contains("123", lines[table + 1]);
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
