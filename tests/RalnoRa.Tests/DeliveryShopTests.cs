using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.ViewModel;
using Stubs.OnlineShopClient;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// The online shop order sync (OnlineShopViewModel.StartAutoSync) from the shop plug-in stand-in, whose orders are
    /// files of a folder, into sales documents of the database the program made.
    /// </summary>
    [Collection("IniFile")]
    public class DeliveryShopTests : DocsSalesDatabase
    {
        [Fact]
        public void AnOrderBecomesASaleAndIsAcknowledgedAndOneWithAnUnknownItemWaits()
        {
            string shop = Path.Combine(Path.GetTempPath(), "shop-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(shop);
            try
            {
                Func<string, string, OnlineShopOrder> order = (id, item) => new OnlineShopOrder
                {
                    OrderId = id, CreationDate = DateTime.Now.AddHours(-1), CustomerName = "Ana", Observations = "entregar a tarde",
                    Details = new List<OnlineShopOrderDetail> { new OnlineShopOrderDetail { ItemID = item, Quantity = 2, UnitPrice = 12.3m, TaxRate = 23 } }
                };
                File.WriteAllText(Path.Combine(shop, "W-1.json"), JsonConvert.SerializeObject(order("W-1", "B1")));
                File.WriteAllText(Path.Combine(shop, "W-2.json"), JsonConvert.SerializeObject(order("W-2", "ZZ")));
                Assert.True(new ConfigProvider(_db).Save(new OnlineShopIntegrationSettings()));
                OnlineShop.Current = new OnlineShopClient(shop);

                new OnlineShopViewModel().StartAutoSync();

                var sale = new SalesDocumentProvider(_db).Get<SalesDocument>(Guid.Parse(File.ReadAllText(Path.Combine(shop, "W-1.ack"))));
                Assert.Equal("W-1", sale.ExtraDocReference);
                Assert.Equal(new[] { "B1 2" }, sale.Details.Select(d => d.ItemKeyId + " " + d.Quantity.ToString("0")));
                Assert.Equal("entregar a tarde", sale.Observation);
                // the order with an unknown item is not acknowledged and the stamp stays, so the next sync gives it again
                Assert.Equal(new[] { "W-2" }, OnlineShop.Current.GetOrders().Select(o => o.OrderId));
                var settings = new OnlineShopIntegrationSettings();
                new ConfigProvider(_db).Get(settings);
                Assert.Equal(default(DateTime), settings.SyncStamp);
            }
            finally
            {
                OnlineShop.Current = null;
                Directory.Delete(shop, true);
            }
        }
    }
}
