/*
 * The RalnoRa.GC cloud widgets are tested against a real MariaDB database of the program's schema.
 * WidgetsDatabase creates it once for the Widgets collection, which includes UtilsSupportTests,
 * and drops it at the end. Each WidgetsTests test empties the document tables, inserts headers and
 * lines with raw SQL through EnterDocument, then runs a widget through Compute and reads its rows.
 * DiscoWidgetsTests builds on DocsSalesDatabase and saves sales through SalesDocumentManager
 * instead. IniFile and Db.CurrentDatabase are static and shared, so a test that switches database
 * must restore both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Widgets;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// A database of the program's own schema (MySqlDA.InitializeDatabase) in the private MariaDB,
    /// made the program's current database (Db.CurrentDatabase) for the widget tests.
    /// </summary>
    public class WidgetsDatabase : IDisposable
    {
        /// <summary>
        /// Ten hex characters of a GUID give each run its own database name.
        /// </summary>
        public string Name { get; } = "t_widgets_" + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// Sets the static IniFile connection settings: local root with an empty password, on the
        /// port from RALNORA_DB_PORT (3306 when unset). DbName is set to Name before Db.Connect,
        /// and InitializeDatabase then builds the schema with the demo settings that LogicUI
        /// answers.
        /// </summary>
        public WidgetsDatabase()
        {
            IniFile.DbType = 1;
            IniFile.DbServer = "127.0.0.1";
            IniFile.DbPort = int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306");
            IniFile.DbUser = "root";
            IniFile.DbPassword = "";
            IniFile.DbName = Name;
            Db.CurrentDatabase = null;
            Db.Connect();
            Db.CurrentDatabase.Connection().InitializeDatabase(new LogicUI());
        }

        public void Dispose()
        {
            // Dispose drops whatever database Db.CurrentDatabase points at. This is why tests that
            // switch databases restore it in finally.
            Db.CurrentDatabase.ExecuteCommand("drop database `" + Name + "`;");
            Db.CurrentDatabase.Close();
        }

        class LogicUI : ILogicUI
        {
            public DemoDataBE GetDemoData()
            {
                return new DemoDataBE { BusinessModelDemo = BusinessModel.PT_AT, XDProgram = XDLicence.XDProgram, DemoName = "", DemoNumber = 0 };
            }
        }
    }

    /// <summary>
    /// xUnit creates one WidgetsDatabase for every class in the "Widgets" collection and disposes
    /// it after the last one. Disabling parallelization keeps them from running beside other tests
    /// while they change static IniFile and Db state.
    /// </summary>
    [CollectionDefinition("Widgets", DisableParallelization = true)]
    public class WidgetsCollection : ICollectionFixture<WidgetsDatabase>
    {
    }

    /// <summary>
    /// The cloud widgets of RalnoRa.GC computing their values from documents entered in the database.
    /// </summary>
    [Collection("Widgets")]
    public class WidgetsTests
    {
        readonly DbUniversal _db;
        /// <summary>
        /// xUnit builds a new instance per test, so numbering starts again at 1 in each test.
        /// </summary>
        int _number;

        public WidgetsTests(WidgetsDatabase database)
        {
            // Both document tables are emptied first, so a widget counts only this test's
            // documents. The fixture parameter makes xUnit create the database before this runs.
            _db = Db.CurrentDatabase;
            _db.ExecuteCommand("delete from documentsbodys;");
            _db.ExecuteCommand("delete from documentsheaders;");
        }

        int DocumentType(int cashierFlow)
        {
            // Takes the lowest Id among document types with DocumentType 0 and the given cashier
            // flow. Cashier flow 1 is used for sales and 2 for returns and credit notes.
            return Convert.ToInt32(_db.ExecuteScalarCommand(
                "select Id from xconfigdocumentstypes where DocumentType = 0 and CashierFlow = @p_flow order by Id limit 1;",
                _db.CreateParameter("@p_flow", cashierFlow)));
        }

        /// <summary>
        /// A closed sales document of one line (or of several equal lines): total with tax, its net part and the tax;
        /// a discount takes that amount off the price, and a division discount is its percent of the line total.
        /// </summary>
        void EnterDocument(DateTime date, int cashierFlow, decimal total, decimal net, int persons = 0,
            int lines = 1, decimal quantity = 1, decimal discount = 0, decimal divisionDiscount = 0, bool taxIncluded = true)
        {
            string guid = Guid.NewGuid().ToString();
            // Both inserts share these parameters, and prices are rebuilt from the totals. With
            // total 12.30, net 10.00, discount 2.00 and quantity 1, the tax is 2.30, RetailPrice
            // is 14.30 and NetPrice is 12.00. The 2.00 therefore appears only as the gap between
            // price and total, since DiscountValue is stored as 0.
            var p = new[]
            {
                _db.CreateParameter("@p_guid", guid), _db.CreateParameter("@p_date", date),
                _db.CreateParameter("@p_type", DocumentType(cashierFlow)), _db.CreateParameter("@p_flow", cashierFlow),
                _db.CreateParameter("@p_total", total), _db.CreateParameter("@p_net", net),
                _db.CreateParameter("@p_tax", total - net), _db.CreateParameter("@p_persons", persons),
                _db.CreateParameter("@p_number", ++_number), _db.CreateParameter("@p_quantity", quantity),
                _db.CreateParameter("@p_price", (total + discount) / quantity), _db.CreateParameter("@p_netprice", (net + discount) / quantity),
                _db.CreateParameter("@p_division", divisionDiscount), _db.CreateParameter("@p_taxincluded", taxIncluded),
            };
            _db.ExecuteCommand(
                "insert into documentsheaders (Terminal, NumDocCx, Session, Shift, SaleZoneAreaObjectId, SerieId, Number, OsDate, CreationDate, CreationUserId, " +
                "EntityKeyId, CurrencyId, CurrencyRate, PaymentType, DocumentTypeId, Guid, CashierFlow, Total, TotalNetAmount, TotalTaxAmount, NumberPersons, HasTaxIncludedPrices) " +
                "values (1, 1, 1, 1, 0, 1, @p_number, @p_date, @p_date, 1, '0', 1, 1, 1, @p_type, @p_guid, @p_flow, @p_total, @p_net, @p_tax, @p_persons, @p_taxincluded);", p);
            // Every body line repeats the header's totals instead of splitting them. A two-line
            // document therefore has line totals that sum to twice its header total.
            for (int line = 0; line < lines; line++)
                _db.ExecuteCommand(
                    "insert into documentsbodys (DocumentGuid, DocumentTypeId, Session, Shift, Terminal, NumDocCX, SaleZoneAreaObjectId, SerieId, Number, SessionDate, " +
                    "CreationUserId, CreationDate, CloseUserId, EntityKeyId, ItemGroupId, TaxId, PaymentType, ItemType, ParentGuid, Quantity, RetailPrice, NetPrice, " +
                    "CurrencyRate, Total, TotalAmount, TotalNetAmount, TotalTaxAmount, DiscountValue, PaymentDivisionDiscount, TaxValue) " +
                    "values (@p_guid, @p_type, 1, 1, 1, 1, 0, 1, @p_number, @p_date, 1, @p_date, 1, '0', 1, 1, 1, 0, '00000000-0000-0000-0000-000000000000', @p_quantity, @p_price, @p_netprice, " +
                    "1, @p_total, @p_total, @p_net, @p_tax, 0, @p_division, 23);", p);
        }

        internal static ICloudWidget Compute(ICloudWidget widget, string sessionDate)
        {
            // Only the sessiondate parameter is set, and the widget itself is returned so callers
            // can read Values straight away. DiscoWidgetsTests uses this helper too.
            widget.SetParameters(new Dictionary<string, string> { { "sessiondate", sessionDate } });
            widget.Refresh();
            return widget;
        }

        [Fact]
        public void DaySalesResumeTotalsThePaidDocumentsOfTheDay()
        {
            EnterDocument(new DateTime(2026, 3, 15, 10, 0, 0), 1, 123.00m, 100.00m, 2);
            EnterDocument(new DateTime(2026, 3, 15, 18, 30, 0), 1, 24.60m, 20.00m, 1);
            EnterDocument(new DateTime(2026, 3, 15, 19, 0, 0), 2, 12.30m, 10.00m);
            EnterDocument(new DateTime(2026, 3, 16, 9, 0, 0), 1, 500.00m, 406.50m);

            // Worked example. Sales of 123.00 + 24.60 less the 12.30 credit note give 135.30. Net
            // is 100 + 20 − 10 = 110, and tax is 23.00 + 4.60 − 2.30 = 25.30. One unit per
            // document gives 1 + 1 − 1 = 1 item, and persons 2 + 1 + 0 give 3 customers.
            var values = Compute(new DaySalesResumeFactory().CreateWidgetData(null), "2026-03-15").Values.Single();

            // the credit note (cashier flow 2) is subtracted; the next day's sale stays out
            Assert.Equal(135.30m, values["total_paid"]);
            Assert.Equal(110.00m, values["totalNet_paid"]);
            Assert.Equal(25.30m, values["taxes_paid"]);
            Assert.Equal(1m, values["total_items"]);
            Assert.Equal(3m, values["customers"]);

            // asked without a session date, a widget answers for today: here over sales saved through SalesDocumentManager
            var sales = new SavedSales();
            try
            {
                // && means the second sale is saved only if the first one was. The items asserted
                // below are the quantities 2 + 1 = 3.
                Assert.True(sales.Sale(2).Save() && sales.Sale(1).Save());
                var today = new DayTerminalSalesFactory().CreateWidgetData(null);
                today.SetParameters(null);
                today.Refresh();
                Assert.Equal(new object[] { 36.90m, 3m }, new[] { today.Values.Single()["total_paid"], today.Values.Single()["items_paid"] });
            }
            finally
            {
                sales.Dispose();
                // DocsSalesDatabase makes its own database current while it lives. Putting back
                // Db.CurrentDatabase and IniFile.DbName keeps later tests, and the fixture's drop,
                // on the widgets database.
                Db.CurrentDatabase = _db;
                IniFile.DbName = _db.Database;
            }
        }

        /// <summary>The database of DocsSalesDatabase, current while it lives, and its sales.</summary>
        class SavedSales : DocsSalesDatabase
        {
            /// <summary>
            /// Exposes NewSale so a test can save sales without deriving from DocsSalesDatabase.
            /// </summary>
            public SalesDocumentManager Sale(decimal quantity) => NewSale(quantity);
        }

        [Fact]
        public void DaySalesWidgetsCountADocumentsPersonsOnceAndAReturnTakesBackItsDiscount()
        {
            // a receipt of two lines for 2 persons, 2.00 off each line of which 10% of the line total is the division's
            // share, and its return; then a receipt and its return without tax in the prices
            var day = new DateTime(2026, 4, 2, 13, 0, 0);
            // Each of the two lines costs 14.30 against a 12.30 total, so the gap of 2.00 is its
            // discount, and 10 is stored as its PaymentDivisionDiscount. The next row is the same
            // document under cashier flow 2.
            EnterDocument(day, 1, 12.30m, 10.00m, 2, lines: 2, discount: 2.00m, divisionDiscount: 10);
            EnterDocument(day, 2, 12.30m, 10.00m, 2, lines: 2, discount: 2.00m, divisionDiscount: 10);
            EnterDocument(day, 1, 12.30m, 10.00m, discount: 2.00m, divisionDiscount: 10, taxIncluded: false);
            EnterDocument(day, 2, 12.30m, 10.00m, discount: 2.00m, divisionDiscount: 10, taxIncluded: false);

            foreach (var widget in new[] { new DaySalesResumeFactory().CreateWidgetData(null), new DayTerminalSalesFactory().CreateWidgetData(null) })
            {
                var values = Compute(widget, "2026-04-02").Values.Single();
                // Both widgets must give 2 customers over these four documents and 0 discounts.
                // Each receipt's discount is taken back by its return, whether or not the prices
                // include tax.
                Assert.Equal(2m, values["customers"]);
                Assert.Equal(0m, values["discounts_applied"]);
            }
        }

        [Fact]
        public void MonthAnalysisForecastsAFinishedMonthAsItsTotalAndBearsUnderOneItemADayAYearEarlier()
        {
            // Using last year keeps December finished whenever the test runs, and the year before
            // holds the comparison month.
            int year = DateTime.Now.Year - 1;
            EnterDocument(new DateTime(year, 12, 10, 12, 0, 0), 1, 100.00m, 81.30m);
            // 0.3 kg sold on one day a year earlier: under one item a day
            EnterDocument(new DateTime(year - 1, 12, 5, 12, 0, 0), 1, 50.00m, 40.65m, quantity: 0.3m);

            // the row compared with the year-earlier month, seen from the 15th of the finished month
            var values = Compute(new MonthAnalysisFactory().CreateWidgetData(null), year + "-12-15").Values.Single();

            // The prediction equals 50.00, the total of the only document in the earlier December,
            // not the 100.00 of the later one.
            Assert.Equal(50.00m, values["v_prediction"]);
            Assert.Equal(0m, values["v_daily_items_ratio"]);
        }

        [Fact]
        public void MonthDailySalesGivesEveryDayOfTheMonthEmptyDaysIncluded()
        {
            EnterDocument(new DateTime(2026, 2, 10, 12, 0, 0), 1, 50.00m, 40.65m);
            EnterDocument(new DateTime(2026, 2, 10, 13, 0, 0), 2, 20.00m, 16.26m);
            EnterDocument(new DateTime(2026, 3, 1, 12, 0, 0), 1, 99.00m, 80.49m);

            var values = Compute(new MonthDailySalesFactory().CreateWidgetData(null), "2026-02-20").Values;

            // February 2026 has 28 days, so there are exactly 28 rows numbered 1 to 28. The (int)
            // cast unboxes, so day must be stored as a boxed int.
            Assert.Equal(28, values.Count);
            Assert.Equal(Enumerable.Range(1, 28), values.Select(v => (int)v["day"]));
            // values[9] is day 10: the 50.00 sale less the 20.00 credit note gives 30.00. The sale
            // of 1 March falls in the next month and is left out.
            Assert.Equal(30.00m, values[9]["total"]);
            Assert.All(values.Where(v => (int)v["day"] != 10), v => Assert.Equal(0m, v["total"]));
        }

        [Fact]
        public void GetWidgetFindsMandatoryWidgetByFixedIdAndFallsBackToTheTypeName()
        {
            CloudDashboardService.RegisterCloudWidgets();
            var service = new CloudDashboardService();

            Assert.IsType<MonthDailySales>(service.GetWidget("1827DDD8-88A9-4F07-83A2-9CFCCE2C2D83"));
            // an id that is no stored widget is taken as a widget type name
            Assert.IsType<DaySalesResume>(service.GetWidget(nameof(DaySalesResume)));
            // This id is neither a stored widget nor a widget type name, so both lookups fail and
            // GetWidget returns null.
            Assert.Null(service.GetWidget("5D0C3D0E-0000-4000-8000-000000000000"));
        }

        [Fact]
        public void DynamicWidgetHoldersKeepTheSessionDateTheyAreGiven()
        {
            var day = new DateTime(2026, 3, 15);
            Assert.Equal(day, new DynamicWidgetTableReport { SessionDate = day }.SessionDate);
            Assert.Equal(day, new DynamicWidgetDynamicTableReport { SessionDate = day }.SessionDate);
            Assert.Equal(day, new DynamicWidgetChartReport { SessionDate = day }.SessionDate);
            Assert.Equal(day, new DynamicWidgetDynamicChartReport { SessionDate = day }.SessionDate);
        }

        [Fact]
        public void GetDashboardsPutsTheDefaultFirstUntilAStoredOneHasOwnerZero()
        {
            GlobalVars.LoadListEmployees();
            CloudDashboardService.RegisterCloudWidgets();
            var service = new CloudDashboardService();
            Assert.Equal("defaultDashboard", service.GetDashboards().Single().Id);

            var stored = new CloudDashboard { Id = "shop", Name = "Shop", Columns = 2, OwnerId = 0,
                Widgets = new List<DashboardWidget> { new DashboardWidget { Id = "W1", WidgetTypeName = nameof(DaySalesResume) } } };
            Assert.True(new CloudDashboardProvider(_db).Save(stored, true));

            // Once a dashboard with OwnerId 0 is stored, the default no longer appears and only
            // "shop" comes back. Its widget id W1 then resolves through the stored type name.
            var dashboards = new CloudDashboardService().GetDashboards();
            Assert.Equal("shop", dashboards.Single().Id);
            Assert.Equal(nameof(DaySalesResume), dashboards[0].Widgets.Single().WidgetTypeName);
            Assert.IsType<DaySalesResume>(new CloudDashboardService().GetWidget("W1"));
            new CloudDashboardProvider(_db).Delete(stored);
        }
    }

    /// <summary>
    /// The disco session views and the disco widgets over sales saved through SalesDocumentManager.
    /// </summary>
    [Collection("IniFile")]
    public class DiscoWidgetsTests : DocsSalesDatabase
    {
        [Fact]
        public void DiscoSessionManagerInstallsItsViewsOnTheProgramsSchema()
        {
            var manager = DiscoSessionManager.Instance;

            // CheckViews reports true once the views exist, and the stored SqlVersion is 1.
            Assert.True(manager.CheckViews());
            Assert.Equal(1, manager.Config.SqlVersion);

            manager.ChangeSessionDate(new DateTime(2026, 3, 15, 22, 0, 0));
            // The session row keeps only the date of the 22:00 time passed in. The config read
            // back below keeps the full time.
            Assert.Equal(new DateTime(2026, 3, 15), Convert.ToDateTime(_db.ExecuteScalarCommand("select session from xddiscoonlinesession where id = 1;")));
            // the stored settings read back as stored
            var stored = new RalnoRa.GC.Widgets.Standard.DiscoSessionConfig();
            Assert.True(new ConfigProvider(_db).Get(stored));
            Assert.Equal(new object[] { 1, new DateTime(2026, 3, 15, 22, 0, 0) }, new object[] { stored.SqlVersion, stored.SessionDate });

            // the bar totals of today's session show the sales saved through SalesDocumentManager, under the terminal's bar
            IniFile.TerminalConfiguration.Bar = 2;
            // The terminal configuration is saved and reloaded so the sales saved next are booked
            // under bar 2.
            Assert.True(new TerminalProvider().Save(IniFile.TerminalConfiguration, false));
            GlobalVars.LoadTerminalConfig();
            Assert.True(NewSale(1).Save());
            Assert.True(NewSale(2).Save());
            // The sales were saved today, so today's session date covers them. BarId comes back as
            // the string "2", and the total covers both sales.
            var bar = WidgetsTests.Compute(new BarsOnlineIncomeFactory().CreateWidgetData(null), DateTime.Today.ToString("yyyy-MM-dd")).Values.Single();
            Assert.Equal(new object[] { "2", 36.90m }, new[] { bar["BarId"], bar["Total"] });
        }

        [Fact]
        public void CardOnlineStatusShowsEachViewOfTheBatchUnderItsOwnRow()
        {
            // the batch's nine tables in query order: entrances, paid, not paid, locked, signed, minimum consumptions,
            // paid entrances, cloaks, internal consumptions; table i holds i + 1 cards
            var batch = new System.Data.DataSet();
            // Each table gets its own count, i + 1, and total, 10 × (i + 1), so every output row
            // shows which table it was built from.
            for (int i = 0; i < 9; i++)
            {
                var table = batch.Tables.Add();
                table.Columns.Add("cardcount", typeof(long));
                table.Columns.Add("total", typeof(decimal));
                table.Rows.Add(i + 1L, 10m * (i + 1));
            }

            var rows = new CardOnlineStatusReport().GetValuesFromDataSet(batch).Cast<StatusCards>().ToList();

            // rows: entrances, paid, not paid, locked, consumptions, signed, minimum consumptions, paid entrances, cloaks
            Assert.Equal(new[] { 1, 2, 3, 4, 9, 5, 6, 7, 8 }, rows.Select(r => r.TotalCards));
            // rows[5] is the signed row, built from table 4: 5 cards and 10 × 5 = 50 income.
            Assert.Equal(50m, rows[5].TotalIncome);
        }
    }
}
