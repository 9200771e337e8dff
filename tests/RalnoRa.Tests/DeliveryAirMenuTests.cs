/*
 * Maps a JSON order of the AirMenu ordering service through AirMenuOrderMapper into a delivery
 * table, customer details and a menu tree, checking counts inside menus. A second test reads table
 * URLs through AirMenuTableUrlReport from an AirMenuService on port 47460. It uses first an
 * explicit login, then a wrong password, then the account stored with ConfigHelper. The
 * StartedDatabase class fixture supplies the database that the stored configuration is written to.
 */
using System;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Entities.AirMenu;
using RalnoRa.GC.Reports;
using Stubs.AirMenuService;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// AirMenu: an order of the ordering service read into its table, customer and menu tree (AirMenuOrderMapper), and the
    /// table QR-code report (AirMenuTableUrlReport, through AirMenuAPI) against the stand-in on the port of AirMenuServiceUri.
    /// </summary>
    [Collection("IniFile")]
    public class DeliveryAirMenuTests : IClassFixture<StartedDatabase>
    {
        [Fact]
        public void AnOrderBecomesADeliveryTableWithItsCustomerAndAMenuMultipliesItsItems()
        {
            // Orders are keyed by table number ("12"). The single order holds one complexItem M10
            // with count 2, whose children are B1 and 9019, each without a count of its own.
            const string response = @"{""orders"": {""12"": [{
                ""title"": ""Mesa 12"", ""menuRelation"": ""family"", ""orderId"": 501, ""username"": ""ana"", ""firstName"": ""Ana"", ""lastName"": ""Silva"",
                ""extraInfo"": [{""phone"": ""912000001"", ""address"": ""Rua A"", ""number"": ""7"", ""AM_PROVIDER_NAME"": ""Glovo"", ""AM_NOTE"": ""sem cebola"", ""date"": ""2024-05-01"", ""time"": ""12:30""}],
                ""childs"": [{""menuRelation"": ""complexItem"", ""plu"": ""M10"", ""title"": ""Menu almoco"", ""price"": 9.5, ""count"": 2,
                    ""childs"": [{""menuRelation"": ""item"", ""plu"": ""B1"", ""title"": ""Bolo"", ""price"": 0, ""childs"": []},
                        {""menuRelation"": ""complexItem"", ""plu"": ""9019"", ""title"": ""Embalagem"", ""price"": 0.3}]}]}]}}";

            var order = new AirMenuOrderMapper().GetOrders(response).Single();

            // The table is named "Delivery" rather than its title "Mesa 12", and its number comes
            // from the "12" key.
            Assert.Equal(new object[] { 501, "Delivery", 12 }, new object[] { order.OrderId, order.Table.Name, order.Table.Number });
            // First and last names are joined with a space, and the door number "7" becomes the
            // integer 7.
            Assert.Equal(new object[] { "Ana Silva", "912000001", "Rua A", 7, "sem cebola", "Glovo" },
                new object[] { order.ExtraInfo.Name, order.ExtraInfo.MobilePhone1, order.ExtraInfo.Address, order.ExtraInfo.DoorNumber, order.ExtraInfo.Obs, order.ExtraInfo.AM_PROVIDER_NAME });
            // The separate date and time strings combine into one DateTime: 2024-05-01 12:30.
            Assert.Equal(new DateTime(2024, 5, 1, 12, 30, 0), order.ExtraInfo.DeliveryDate);
            // A complexItem with children is read as an AmMenu, the single child of the single
            // family.
            var menu = (AmMenu)order.Table.AmFamilyList.Single().Childs.Single();
            // the reserved charge (9019) inside the menu is counted per menu too
            Assert.Equal(new[] { "Menu almoco 2", "Bolo 2", "Embalagem 2" },
                new[] { menu.Title + " " + menu.Count }.Concat(menu.Childs.Cast<AmItem>().Select(i => i.Title + " " + i.Count)));
        }

        [Fact]
        public void TheTableUrlReportListsTheEnterprisesTablesAndAWrongPasswordIsRefused()
        {
            // The service is started with a single account, "casa" with password "segredo" on
            // enterprise E1; the assertions below show two tables for it.
            using (var service = new AirMenuService(new[] { "casa segredo E1 2" }, 47460))
            {
                service.Start();
                var report = new AirMenuTableUrlReport { Login = new AmJSONLogin("casa", "segredo"), EnterpriseId = "E1" };
                report.Refresh();
                // Each URL is built from the service's address and port, the enterprise id and the
                // table number.
                Assert.Equal(new[] { "1 http://127.0.0.1:47460/menu/E1/1", "2 http://127.0.0.1:47460/menu/E1/2" },
                    report.Values.Cast<AirMenuTableUrl>().Select(t => t.TableId + " " + t.Url));

                report.Login = new AmJSONLogin("casa", "errada");
                // The same report with a wrong password must raise AirMenuException rather than
                // return an empty list.
                Assert.Throws<AirMenuException>(() => report.Refresh());

                // with no login set, the report reads the stored account
                RalnoRa.Framework.ConfigHelper.Save("AirMenuConfig", "", new AirMenuConfig { LoginData = new AmJSONLogin("casa", "segredo"), EnterpriseId = "E1", EnterpriseData = new AmJSONEnterprise { divisionCount = 2 } });
                report = new AirMenuTableUrlReport();
                report.Refresh();
                // FinalTable and the number of values are both 2, the table count of the stored
                // account.
                Assert.Equal(new[] { 2, 2 }, new[] { report.FinalTable, report.Values.Count });
            }
        }
    }
}
