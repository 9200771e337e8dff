/*
 * Checks the queue of failed movements. The constructor empties qerocontingency and sets the store
 * key. Service() starts a local QeroService with the same key on port 47377, and Movement builds a
 * movement with equal gross and net amounts and a fresh OriginGuid. A failed call leaves a
 * QeroContingency row, LockContingencies and GetLockedContingencies read that row, and
 * ExecuteQeroContingency resends what is queued while a service runs.
 */
using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Stubs.QeroService;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Qero movements that fail are queued in QeroContingency (the widgets' database, made by InitializeDatabase)
    /// and sent again by QeroContingencyService, against the Qero stand-in on the port the App.config's
    /// QeroServiceUri names.
    /// </summary>
    [Collection("Widgets")]
    public class BusinessQeroTests
    {
        public BusinessQeroTests(WidgetsDatabase database)
        {
            // The table is emptied for each test, so each one sees only the rows it causes.
            Db.CurrentDatabase.ExecuteCommand("delete from qerocontingency;");
            GlobalVars.GlobalQeroSettings = new QeroSettings { QeroApiKey = "store-key", StoreName = "Loja 1" };
        }

        private static QeroService Service()
        {
            // Uses the same key the constructor sets; callers dispose the returned service to stop
            // it.
            var service = new QeroService("store-key", 47377);
            service.Start();
            return service;
        }

        private static QeroMovement Movement(QeroMovementType type, string id, int amount, string returnedId = null) =>
            new QeroMovement(type) { SecondaryId = id, AmountGross = amount, AmountNet = amount, ExternalReturnId = returnedId, OriginGuid = Guid.NewGuid() };

        [Fact]
        public void ASaleTheServiceMissedIsQueuedAndSentOnTheNextRun()
        {
            var sale = Movement(QeroMovementType.Buy, "FS 1/1", 1234);
            // No service is running yet, so the call throws and the movement is queued with
            // Request as its error source.
            Assert.ThrowsAny<Exception>(() => new QeroCommunication().InsertMovement("912000001", sale, false));

            var provider = new QeroContingencyProvider();
            Assert.True(provider.LockContingencies(IniFile.Terminal, 50));
            var queued = provider.GetLockedContingencies(IniFile.Terminal).Single();
            Assert.Equal(sale.OriginGuid, queued.DocumentGuid);
            Assert.Equal("912000001", queued.PhoneNumber);
            Assert.Equal(QeroMovementType.Buy, queued.MovementType);
            Assert.Equal(QeroErrorSource.Request, queued.ErrorSource);
            Assert.Equal("FS 1/1", JsonConvert.DeserializeObject<QeroMovement>(queued.ContentRequest).SecondaryId);

            using (Service())
            {
                new QeroContingencyService().ExecuteQeroContingency(CancellationToken.None);

                // After the run there is nothing left to lock, and the subscriber holds 12.34
                // points from the amount of 1234 that was sent.
                Assert.False(provider.LockContingencies(IniFile.Terminal, 50));
                Assert.Equal(12.34m, new QeroCommunication().GetSubscriberBalance("912000001").Points);
            }
        }

        [Fact]
        public void ASaleTheServiceAlreadyHasLeavesTheQueueAndARefusedReturnStays()
        {
            using (Service())
            {
                var sale = Movement(QeroMovementType.Buy, "FS 1/2", 500);
                new QeroCommunication().InsertMovement("912000002", sale, false);
                // the sale reached the service but its reply was lost, so it was queued as well
                var provider = new QeroContingencyProvider();
                // The same sale is queued by hand, so the run meets a movement the service already
                // has.
                provider.Save(new QeroContingency { DocumentGuid = sale.OriginGuid, PhoneNumber = "912000002", MovementType = QeroMovementType.Buy, ContentRequest = JsonConvert.SerializeObject(sale) });
                var refund = Movement(QeroMovementType.Return, "NC 1/1", 500, "FS 9/9");
                // A return against "FS 9/9" is refused, and it ends up queued, as the check after
                // the run shows.
                Assert.Throws<QeroCommunicationException>(() => new QeroCommunication().ReturnMovement("912000002", refund, false));

                new QeroContingencyService().ExecuteQeroContingency(CancellationToken.None);

                Assert.Equal(refund.OriginGuid, provider.GetLockedContingencies(IniFile.Terminal).Single().DocumentGuid);
                // The balance of 5 from the 500 sale shows the queued copy was not counted twice,
                // and the refund is still the one row in the queue.
                Assert.Equal(5m, new QeroCommunication().GetSubscriberBalance("912000002").Points);
            }
        }
    }
}
