/*
 * Drives GlovoComunication against a local delivery service, started by Platform on port 47420
 * with a fixed key and secret, and checks the answers it parses. The first test follows one order
 * through estimate, create, read, cancel and list, then tries a second cancel, which is refused.
 * The second test checks that a wrong secret or a zero limit makes HttpRequest return false and
 * give an error text. Each test wraps the service in using, so it is disposed when the test ends.
 */
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Business.Glovo;
using Stubs.DeliveryService;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// The Glovo client (GlovoComunication with the code's requests) against the delivery platform stand-in on the
    /// port the App.config's GlovoServiceUri names, for the store whose key and secret the stand-in is given.
    /// </summary>
    public class DeliveryGlovoTests
    {
        // The code has the endpoint but no request class for a cancel.
        private class CancelOrder : GlovoJson<GlovoPost, Order>
        {
            /// <summary>
            /// Sends the order's id to the cancel endpoint. The answer is parsed as an Order, whose
            /// state the test reads.
            /// </summary>
            public CancelOrder(string id) : base(Endpoint.CancelOrder)
            {
                Request = new GlovoPost { Id = id };
            }
        }

        private static DeliveryService Platform()
        {
            var platform = new DeliveryService("store-key", "store-secret", 47420);
            platform.Start();
            return platform;
        }

        /// <summary>
        /// Pickup comes first and delivery second, so the read-back check finds the contact person
        /// at addresses[1].
        /// </summary>
        private static List<FullAddress> Route() => new List<FullAddress>
        {
            new FullAddress { type = "PICKUP", lat = "38.7223", lon = "-9.1393", label = "Loja 1" },
            new FullAddress { type = "DELIVERY", lat = "38.7369", lon = "-9.1427", label = "Rua A 1", contactPerson = "Ana", contactPhone = "912000001" }
        };

        [Fact]
        public void AnOrderPostedIsReadBackAsItsOrderAndItsCancelIsAccepted()
        {
            using (Platform())
            {
                var glovo = new GlovoComunication("store-key", "store-secret");
                string error;
                // The estimate request holds the base Address type, so the FullAddress route is
                // cast element by element.
                var estimate = new Estimate(new EstimateRequest { addresses = Route().Cast<Address>().ToList() });
                Assert.True(glovo.HttpRequest(estimate, out error), error);
                Assert.Equal("700", estimate.Response.total.amount);

                var created = new CreateOrder(new CreateOrderRequest { description = "2 pizzas", reference = new Reference { id = "FS 1/1" }, addresses = Route() });
                Assert.True(glovo.HttpRequest(created, out error), error);
                Assert.Equal("ACTIVE", created.Response.state);

                var read = new GetOrder(created.Response.id);
                Assert.True(glovo.HttpRequest(read, out error), error);
                Assert.Equal(new[] { "ACTIVE", "FS 1/1", "2 pizzas", "Ana" }, new[] { read.Response.state, read.Response.reference.id, read.Response.description, read.Response.addresses[1].contactPerson });

                var cancel = new CancelOrder(created.Response.id);
                Assert.True(glovo.HttpRequest(cancel, out error), error);
                Assert.Equal("CANCELED", cancel.Response.state);
                var all = new GetOrders(10, 0);
                Assert.True(glovo.HttpRequest(all, out error), error);
                Assert.Equal(new[] { created.Response.id + " CANCELED" }, all.Response.Select(o => o.id + " " + o.state));
                // The order is already CANCELED, so a second cancel fails and its error text
                // carries the 409 status.
                Assert.False(glovo.HttpRequest(new CancelOrder(created.Response.id), out error));
                Assert.Contains("409", error);
            }
        }

        [Fact]
        public void WrongCredentialsOrNoLimitSendNothingThrough()
        {
            using (Platform())
            {
                string error;
                // The same key with a different secret is answered with 401.
                Assert.False(new GlovoComunication("store-key", "other").HttpRequest(new GetOrders(10, 0), out error));
                Assert.Contains("401", error);
                // A limit of 0 gives exactly the message "No limit defined", with no HTTP status
                // in it.
                Assert.False(new GlovoComunication("store-key", "store-secret").HttpRequest(new GetOrders(0, 0), out error));
                Assert.Equal("No limit defined", error);
            }
        }
    }
}
