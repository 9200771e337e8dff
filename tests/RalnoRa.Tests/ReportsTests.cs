/*
 * Runs single reports against the database the StartedDatabase fixture prepares. Each test inserts
 * only the rows it needs through raw SQL, refreshes the report and compares its typed Values with
 * figures worked out from those rows. Sql sends statements to the current database, Month gives
 * the first day of a month some months back, and Set finds a parameter by name across all groups
 * and assigns it a typed value. Tests that change the static current user or current database put
 * them back in finally. A few tests build DataTables by hand and call GetValuesFromDataTable
 * without the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports;
using RalnoRa.GC.Reports.ChartReports;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Reports;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Reports on a database the start created (schema by the program's own code), with the rows
    /// each test needs inserted into that schema.
    /// </summary>
    [Collection("IniFile")]
    public class ReportsTests : IClassFixture<StartedDatabase>
    {
        /// <summary>
        /// Runs on whatever Db.CurrentDatabase is at the moment of the call, so after a test
        /// switches databases its inserts go there. One StartedDatabase serves the whole class, so
        /// rows one test inserts remain for the others; tests therefore use their own ids and keys
        /// and filter the results by them.
        /// </summary>
        private static void Sql(string sql)
        {
            // the rows give only the columns the reports read: the others take their type's implicit value
            Db.CurrentDatabase.ExecuteCommand("set session sql_mode = ''; " + sql);
        }

        /// <summary>
        /// On 2024-05-17 with monthsAgo 2, AddDays(1 - 17) gives 2024-05-01 and AddMonths(-2) gives
        /// 2024-03-01, formatted for SQL.
        /// </summary>
        private static string Month(int monthsAgo)
        {
            return DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-monthsAgo).ToString("yyyy-MM-dd");
        }

        [Fact]
        public void CustomerBalanceSumsCreditsLessDebitsAndTheEntityParameterFilters()
        {
            // B1 has a credit of 100 and a debit of 30.5, so its balance is 100 - 30.5 = 69.5; B2
            // has only its credit of 7.
            Sql("insert into CheckingAccountCustomers (CustomerKeyId, CustomerName, RegisterDate, DocNumber, Total, Type) values " +
                "('B1', 'Ana', '2024-01-05', 1, 100, 'C'), ('B1', 'Ana', '2024-02-05', 2, 30.5, 'D'), ('B2', 'Rui', '2024-03-01', 3, 7, 'C');");
            var report = new CustomerBalanceReport();
            report.Refresh();
            // The B prefix keeps out customers that other tests insert.
            var rows = report.Values.Cast<CustomerBalanceData>().Where(x => x.CustomerKeyId.StartsWith("B")).ToList();
            Assert.Equal(new[] { "B1", "B2" }, rows.Select(x => x.CustomerKeyId));
            Assert.Equal(new[] { 69.5m, 7m }, rows.Select(x => x.Balance));

            // the parameter ReportParameterFactory makes for the entity a view shows
            var entity = new ReportParameter<string> { Name = "CustomerKeyId", ParamField = "CustomerKeyId", ParamHolder = "@CustomerKeyId", Dynamic = true, Value = "B2" };
            // Added as a group of its own; with the value B2, the next refresh returns B2 alone,
            // so the dynamic parameter acts as a filter.
            report.ParameterGroups.Add(new ReportParameterGroup("") { Parameters = new List<ReportParameter> { entity } });
            report.Refresh();
            Assert.Equal("B2", Assert.Single(report.Values.Cast<CustomerBalanceData>()).CustomerKeyId);
        }

        /// <summary>
        /// Single throws unless exactly one parameter across all groups has the name, and the cast
        /// throws unless T is the parameter's declared type, so a Date parameter needs a Date
        /// argument and not a DateTime.
        /// </summary>
        private static void Set<T>(ReportBase report, string name, T value)
        {
            ((ReportParameter<T>)report.ParameterGroups.SelectMany(g => g.Parameters).Single(p => p.Name == name)).Value = value;
        }

        [Fact]
        public void CustomerAccountGlobalCarriesTheEarlierBalanceOverAtItsRate()
        {
            // Both movements are debits in currency 1 at rate 2: 100 in 2021, before the range,
            // and 10 in 2022, inside it.
            Sql("insert into CheckingAccountCustomers (CustomerKeyId, CustomerName, RegisterDate, ExpirationDate, DocNumber, SerieId, DocumentTypeId, Total, Type, CurrencyId, CurrencyRate) values " +
                "('G1', 'Eva', '2021-06-01', '2021-06-01', 1, 1, 1, 100, 'D', 1, 2), ('G1', 'Eva', '2022-02-01', '2022-02-01', 2, 1, 1, 10, 'D', 1, 2);");
            var report = new CustomerAccountGlobalReport();
            Set(report, "InitialEntity", "G1");
            Set(report, "FinalEntity", "G1");
            Set(report, "InicialDate", new Date(2022, 1, 1));
            Set(report, "FinalDate", new Date(2022, 12, 31));
            report.Refresh();
            // the carried-over line and the movement, both at the rate of 2
            var rows = report.Values.Cast<CustomerAccountGlobalData>().ToList();
            // The 2021 debit comes back as one carried-over line of -100 × 2 = -200 and the 2022
            // debit as -10 × 2 = -20; the debt after both is 200 + 20 = 220.
            Assert.Equal(new[] { -200m, -20m }, rows.Select(x => x.Total));
            Assert.Equal(220m, rows.Last().BalanceDebt);
        }

        [Fact]
        public void BankReceiptsKeepTheRateOfTheirDocumentAndLeaveTheCachedCurrencyAlone()
        {
            // Two documents in the same currency 1 but at rates 1.1 and 1.2, each with a bank
            // receipt of status 0.
            Sql("insert into DocumentsHeaders (Guid, DocumentTypeId, SerieId, Number, EntityKeyId, CurrencyId, CurrencyRate, CreationDate, DueDate, Total) values " +
                "('b4000000-0000-0000-0000-000000000001', 1, 1, 401, '0', 1, 1.1, '2022-03-01', '2022-03-01', 100), ('b4000000-0000-0000-0000-000000000002', 1, 1, 402, '0', 1, 1.2, '2022-03-02', '2022-03-02', 200); " +
                "insert into BankReceipt (Document, Status, DirectDebitId) values ('b4000000-0000-0000-0000-000000000001', 0, ''), ('b4000000-0000-0000-0000-000000000002', 0, '');");
            // Read before the refresh, so the test can show afterwards that the global currency
            // entry is unchanged.
            decimal cached = GlobalVars.GlobalCurrencyList.Single(c => c.Id == 1).EuroConvertionRate;
            var report = new BankReceiptsReport();
            Set(report, "InitialDate", new Date(2022, 3, 1));
            Set(report, "FinalDate", new Date(2022, 3, 31));
            report.Refresh();
            // Each receipt's document currency carries its own document's rate, not the rate held
            // in the global list.
            Assert.Equal(new[] { 1.1m, 1.2m }, report.Values.Cast<BankReceipt>().Select(r => r.Document.Currency.EuroConvertionRate));
            Assert.Equal(cached, GlobalVars.GlobalCurrencyList.Single(c => c.Id == 1).EuroConvertionRate);
        }

        [Fact]
        public void CashierClosingConferenceTakesTheCloseOfEachCashiersOwnSession()
        {
            // two tills whose sessions overlap, each closed on its own terminal
            Sql("insert into XConfigTerminals (Id, Description) values (62, 'T62'); " +
                "insert into BusinessAccounts (Id, Name, Description, Type) values (61, 'Till A', '', 1), (62, 'Till B', '', 1); " +
                "insert into CashierAccountSession (Guid, StartDate, EndDate, SalesmanId, CashierAccountId, IsSessionOwner, Balance) values " +
                "('s61', '2022-04-10 08:00', '2022-04-10 20:00', 1, 61, 1, 0), ('s62', '2022-04-10 09:00', '2022-04-10 21:00', 1, 62, 1, 0); " +
                "insert into BusinessAccountLedger (Amount, BalanceType, BusinessAccountId, CreationDate, CurrencyId, CurrencyRate, Terminal, PaymentTypeId, MovementType) values " +
                "(30, 2, 61, '2022-04-10 10:00', 1, 1, 1, 1, 2), (40, 2, 62, '2022-04-10 11:00', 1, 1, 62, 1, 2), " +
                "(0, 2, 61, '2022-04-10 19:00', 1, 1, 1, 0, 6), (0, 2, 62, '2022-04-10 20:30', 1, 1, 62, 0, 6);");
            // Till 61 is open 08:00–20:00 and till 62 09:00–21:00. Each has a sale and a
            // zero-amount movement of type 6, at 19:00 and 20:30. The 19:00 row also falls inside
            // the session of 62, so the expected close dates show that each till takes the row of
            // its own account.
            var report = new CashierClosingConferenceReport();
            Set(report, "InicialDate", new Date(2022, 4, 10));
            Set(report, "FinalDate", new Date(2022, 4, 10));
            report.Refresh();
            var rows = report.Values.Cast<CashierClosingConferenceData>().OrderBy(x => x.BusinessAccountId).ToList();
            // Ordered by account: 61 gives terminal 1 and close 19:00, and 62 gives terminal 62
            // and close 20:30.
            Assert.Equal(new[] { "1", "62" }, rows.Select(x => x.Terminal));
            Assert.Equal(new DateTime?[] { new DateTime(2022, 4, 10, 19, 0, 0), new DateTime(2022, 4, 10, 20, 30, 0) }, rows.Select(x => x.CloseDate));
        }

        [Fact]
        public void CustomerBalanceSheetPutsDebitsAndCreditsInTheirColumns()
        {
            // Both rows are dated today, so they fall inside the month, the year and the whole
            // period alike; each pair of columns shows the same 100 debit and 30 credit.
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            Sql("insert into CheckingAccountCustomers (CustomerKeyId, CustomerName, RegisterDate, DocNumber, Total, Type) values " +
                "('S1', 'Sara', '" + today + "', 1, 100, 'D'), ('S1', 'Sara', '" + today + "', 2, 30, 'C');");
            var report = new CustomerBalanceSheetReport();
            report.Refresh();
            var row = report.Values.Cast<CustomerBalanceSheetData>().Single(x => x.KeyId == "S1");
            Assert.Equal(new[] { 100m, 30m, 100m, 30m, 100m, 30m }, new[] { row.MonthDebit, row.MonthCredit, row.YearDebit, row.YearCredit, row.TotalDebit, row.TotalCredit });
            // Credit less debit, 30 - 100 = -70; the debit side gives the type D.
            Assert.Equal(-70m, row.Balance);
            Assert.Equal("D", row.BalanceType);
        }

        [Fact]
        public void CurrentStockListsItemsOfNoGroup()
        {
            // GroupId 0 means no group; stock control is on and warehouse 1 holds 5.
            Sql("insert into Items (KeyId, Description, GroupId, StockControl) values ('S2', 'Loose', 0, 1);");
            Sql("insert into ItemStock (ItemKeyId, WarehouseId, AvailableQuantity) values ('S2', 1, 5);");
            var report = new CurrentStockReport();
            report.Refresh();
            Assert.Equal(5m, report.Values.Cast<CurrentStockData>().Single(x => x.KeyId == "S2").CurrentStock);
        }

        [Fact]
        public void BusinessAccountTotalsShowTheAccountsTheUserIsListedOnAndRunWhenAllAreLeftOut()
        {
            UserBE previous = SystemSettings.CurrentUser;
            try
            {
                SystemSettings.CurrentUser = new UserProvider().Get(1);
                // a protected account of another owner that does not list the user: left out, yet the report runs
                Sql("insert into BusinessAccounts (Id, Name, Password, UserPermissions, AccountOwner) values (951, 'Safe', 'x', '[\"2\"]', 2);");
                Sql("insert into BusinessAccountLedger (BusinessAccountId, BalanceType, Amount, PaymentDate) values (951, 2, 40, '2024-01-01');");
                GlobalVars.LoadListBusinessAccount();
                var report = new BusinessAccountTotalsReport();
                report.Refresh();
                // Single proves the account still appears, with an effective balance of 0 instead
                // of its 40.
                Assert.Equal(0m, report.Values.Cast<BusinessAccountData>().Single(x => x.Name == "Safe").EffectiveBalance);

                // one that lists the user by id: the entries the user created (CreatedBy, the SHA1 of the name) count
                string me = SystemSettings.CurrentUser.Name.GetHash(Hash.HashType.SHA1);
                // This account lists user 1, the current user.
                Sql("insert into BusinessAccounts (Id, Name, Password, UserPermissions, AccountOwner) values (952, 'Till', 'x', '[\"1\"]', 2);");
                Sql("insert into BusinessAccountLedger (BusinessAccountId, BalanceType, Amount, PaymentDate, CreatedBy) values (952, 2, 50, '2024-01-01', '" + me + "'), (952, 2, 20, '2024-01-01', 'other');");
                // The cached account list is reloaded so the report sees account 952.
                GlobalVars.LoadListBusinessAccount();
                report.Refresh();
                // Only the 50 whose CreatedBy matches the hash counts; the 20 of another creator
                // does not.
                Assert.Equal(50m, report.Values.Cast<BusinessAccountData>().Single(x => x.Name == "Till").EffectiveBalance);
            }
            finally
            {
                SystemSettings.CurrentUser = previous;
            }
        }

        [Fact]
        public void SalesByMonthChartHasOnePointPerMonthOfTheLastYear()
        {
            // The two types differ in their flows: their lines in the same month net to 50 - 20 =
            // 30, so type 902 counts against the sales.
            Sql("insert into XConfigDocumentsTypes (Id, KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, DocumentType, CashierFlow) values (901, 'T01', 0, 'T sale', 1, 2, 0, 1), (902, 'T02', 0, 'T credit', 2, 1, 0, 2);");
            Sql("insert into DocumentsBodys (DocumentTypeId, CloseDate, TotalNetAmount) values " +
                "(901, '" + Month(2) + "', 50), (902, '" + Month(2) + "', 20), (901, '" + Month(1) + "', 10), (901, '" + Month(14) + "', 999);");
            var chart = new TotalSalesByMonthChartReport();
            chart.Refresh();
            // The chart's Values is a list of series; Single asserts there is exactly one.
            var points = ((List<ChartSeries>)chart.Values).Single().Values.Cast<TotalSalesByMonthData>().ToList();
            Assert.Equal(2, points.Count);
            // Points run in order: 30 two months back, then 10 last month. The 999 fourteen months
            // back lies outside the last year, and months with no rows give no point.
            Assert.Equal(new[] { 30m, 10m }, points.Select(x => x.Total));
        }

        [Fact]
        public void SalesByYearChartReachesTheDashboardAsOneBarPerYearOnItsXYDiagram()
        {
            Sql("insert into XConfigDocumentsTypes (Id, KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, DocumentType, CashierFlow) values (916, 'T16', 0, 'T year', 1, 2, 0, 1);");
            // Two lines of 2001, 40 and 2, make one bar of 42.
            Sql("insert into DocumentsBodys (DocumentTypeId, CloseDate, TotalNetAmount) values (916, '2001-03-01', 40), (916, '2001-09-01', 2);");
            var widget = new RalnoRa.GC.Widgets.DynamicWidgetChart(typeof(TotalSalesByYearChartReport), null);
            widget.Refresh();
            // Widget values are keyed by column name, with the year as a string.
            Assert.Equal(42m, widget.Values.Single(v => (string)v["Year"] == "2001")["Total"]);
            var configuration = (RalnoRa.GC.Widgets.ChartWidgetConfiguration)widget.Configuration;
            Assert.Equal(new object[] { RalnoRa.Framework.Charts.DiagramType.XYDiagram2D, RalnoRa.Framework.Charts.SeriesType.Bar },
                new object[] { configuration.DiagramType, configuration.SeriesType });
        }

        [Fact]
        public void GridColumnsTakeTheirOwnCaptionsAndTheProductionCustomerSortsAsInItsDeliveries()
        {
            // the correction's date and user are not captioned as the cashier account
            var captions = new CashierDeclarationCorrectionReport().Columns.Select(c => c.FieldCaption).ToList();
            // Distinct keeps the first of each equal caption, so the two lists match only if no
            // two columns share a caption.
            Assert.Equal(captions, captions.Distinct());
            Func<ReportBase, ColumnCustomSort.ColumnCustomSortMode> customerSort = r => r.Columns.Single(c => c.FieldName == "EntityKeyId").CustomSortMode;
            // Holds only if the delivery variant sorts its customer column in the same mode as the
            // base production report.
            Assert.Equal(customerSort(new ProductionOrderNEDetailDeliveryReport()), customerSort(new ProductionOrderNEDetailReport()));
        }

        [Fact]
        public void UserDefinedReportSavedThroughItsProviderRunsWithItsParameter()
        {
            // The parameter @p_key defaults to the specified value "0", which the query compares
            // with Entities.KeyId.
            var data = new DynamicReportData
            {
                Guid = Guid.NewGuid().ToString(),
                Name = "Customers by key",
                Query = new ReportQuery { Sql = "select KeyId, Name from Entities where KeyId = @p_key" },
                Parameters = new List<DynamicReportParameter> { new DynamicReportParameter { Name = "@p_key", ParameterType = typeof(string), DefaultValueType = ParamDefaultValue.SpecifyValue, DefaultValue = "0" } }
            };
            Assert.True(new DynamicReportProvider<DynamicReportData>().Save(data, true));

            // Built from the record Get reads back by Guid, so the query and the parameter come
            // from storage rather than from the object in memory.
            var report = new DynamicReport(new DynamicReportProvider<DynamicReportData>().Get(data.Guid));
            report.Refresh();
            // Single requires exactly one entity in the started database with KeyId 0.
            Assert.Equal("0", report.ValuesTable.Rows.Cast<System.Data.DataRow>().Single()["KeyId"]);
            // the export of the user reports lists it
            Assert.Contains(ExportDelegates.GetDynamicReports(), r => r.Guid == data.Guid);
        }

        [Fact]
        public void AccountancyByDaySumsTaxesPerRateWithinTheDates()
        {
            Sql("insert into Items (KeyId, Description, InformativeTax) values ('T1', 'Item', 0);");
            Sql("insert into XConfigDocumentsTypes (Id, KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, DocumentType, CashierFlow, InvoiceType) values (903, 'T03', 0, 'T invoice', 1, 2, 0, 1, 'FT');");
            Sql("insert into DocumentsHeaders (Guid, DocumentTypeId, Number, CloseDate) values ('h1', 903, 1, '2023-05-10'), ('h2', 903, 2, '2023-05-11'), ('h3', 903, 3, '2023-07-01');");
            // Rates 23 and 6 on the May documents h1 and h2; h3 falls on July 1.
            Sql("insert into DocumentsBodys (DocumentGuid, DocumentTypeId, ItemKeyId, CloseDate, TaxId, TaxValue, TotalNetAmount, TotalTaxAmount, TotalAmount) values " +
                "('h1', 903, 'T1', '2023-05-10', 1, 23, 100, 23, 123), ('h1', 903, 'T1', '2023-05-10', 2, 6, 50, 3, 53), " +
                "('h2', 903, 'T1', '2023-05-11', 1, 23, 10, 2.3, 12.3), ('h3', 903, 'T1', '2023-07-01', 1, 23, 1000, 230, 1230);");
            var report = new AccountancyByDayReport();
            foreach (var p in report.ParameterGroups.SelectMany(g => g.Parameters))
            {
                if (p.Name == "InicialDate") ((ReportParameter<Date>)p).Value = new Date(2023, 5, 1);
                if (p.Name == "FinalDate") ((ReportParameter<Date>)p).Value = new Date(2023, 5, 31);
            }
            report.Refresh();
            var rows = report.Values.Cast<AccountancyByDayData>().ToList();
            // Rate 23 in May gives 23 + 2.3 = 25.3, with the 230 of July left out; rate 6 gives
            // its single 3.
            Assert.Equal(25.3m, rows.Where(x => x.TaxValue == 23).Sum(x => x.TotalTaxAmount));
            Assert.Equal(3m, rows.Where(x => x.TaxValue == 6).Sum(x => x.TotalTaxAmount));
        }

        [Fact]
        public void CustomerDueDocumentsGroupsTheOpenDocumentsByCustomerKey()
        {
            // One open document of customer 0 with a total of 80, of which 50 is still due.
            Sql("insert into DocumentsHeaders (Guid, DocumentTypeId, DocumentKeyId, SerieId, Number, CreationDate, DueDate, EntityKeyId, Total, DueValue, CheckingAccountFlow) values " +
                "('" + Guid.NewGuid() + "', 1, 'FAC', 1, 7, '2024-01-01', '2024-01-31', '0', 80, 50, 1);");
            var report = new CustomerDueDocumentsReport();
            // The column binds a nested path into the row's Customer object.
            Assert.Contains(report.Columns, c => c.FieldName == "Customer.KeyId");
            report.Refresh();
            var row = Assert.Single(report.Values.Cast<CustomerDueDocumentsData>());
            Assert.Equal("0", row.Customer.KeyId);
            // TotalAmount shows the 50 still due, not the document total of 80.
            Assert.Equal(50m, row.TotalAmount);
        }

        [Fact]
        public void InventoryAverageCostWeighsOnlyTheWarehousesWithStock()
        {
            // 10 bought at 5 into warehouse 1, 4 sold from warehouse 2 which had none: 6 left, still at 5 each
            Sql("insert into Items (KeyId, Description, ItemType, StockControl) values ('V1', 'Stocked', 0, 1);");
            // Costs are read from the lines that the stock orders point to through DetailGuid.
            Sql("insert into DocumentsBodys (Guid, TaxPointDate, AverageCostPrice, LastCostPrice) values ('v1', '2023-01-02', 5, 5), ('v2', '2023-01-03', 5, 5);");
            Sql("insert into ItemStockOrders (ItemKeyId, WarehouseId, DocumentGuid, DetailGuid, Quantity, StockFlow, TaxPointDate) values " +
                "('V1', 1, 'd1', 'v1', 10, 1, '2023-01-02'), ('V1', 2, 'd2', 'v2', 4, 2, '2023-01-03');");
            var report = new InventoryGlobalExistenceReport();
            report.Refresh();
            var row = Assert.Single(report.Values.Cast<InventoryGlobalExistenceData>(), x => x.ItemKeyId == "V1");
            // StockFlow 1 adds and 2 subtracts: 10 - 4 = 6, at the cost of 5 recorded on both
            // lines.
            Assert.Equal(6m, row.AvailableQuantity);
            Assert.Equal(5m, row.AverageCostPrice);
        }

        [Fact]
        public void TableAndServiceTaxTotalsCountTheSalesOfEveryTimeOfDay()
        {
            // a sale closed at 12:30 and one at midnight; the date parameters carry no time of day
            Sql("insert into XConfigDocumentsTypes (Id, KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, DocumentType, CashierFlow) values (911, 'T11', 0, 'T hours', 1, 2, 0, 1);");
            // Sale w1 closes at 12:30 on the 10th and w2 exactly at midnight at the start of the
            // 11th, both on table 77.
            Sql("insert into DocumentsHeaders (Guid, DocumentTypeId, Number, CloseDate, SaleZoneAreaObjectId, Total) values ('w1', 911, 1, '2019-04-10 12:30:00', 77, 10), ('w2', 911, 2, '2019-04-11 00:00:00', 77, 7);");
            Sql("insert into DocumentsBodys (DocumentGuid, DocumentTypeId, ItemKeyId, CloseDate, CloseUserId, Total) values ('w1', 911, 'W1', '2019-04-10 12:30:00', 1, 10), ('w2', 911, 'W1', '2019-04-11 00:00:00', 1, 7);");

            var tables = new TopTableReport();
            Set(tables, "InitialDate", new Date(2019, 4, 1));
            Set(tables, "EndDate", new Date(2019, 4, 30));
            tables.Refresh();
            // April 1–30 takes both sales: 10 + 7 = 17.
            Assert.Equal(17m, tables.Values.Cast<TopTableData>().Single(x => x.TableId == 77).Total);

            var serviceTax = new ServiceTaxReport();
            Set(serviceTax, "InitialDate", new Date(2019, 4, 10));
            Set(serviceTax, "EndDate", new Date(2019, 4, 11));
            serviceTax.Refresh();
            // With the range ending on the 11th, the midnight sale of that day counts together
            // with the 12:30 sale of the 10th.
            Assert.Equal(new[] { 10m, 7m }, serviceTax.Values.Cast<ServiceTaxReportData>().Select(x => x.SalesTotal));
        }

        [Fact]
        public void SalesByZoneProfitIsTheSalesLessTheCost()
        {
            Sql("insert into SalesZone (Id, Description) values (61, 'Norte');");
            Sql("insert into Entities (KeyId, EntityType, Name, SalesZoneId) values ('Z1', 0, 'Zona', 61);");
            Sql("insert into Items (KeyId, Description, PurchaseNetPrice) values ('Z1', 'Item', 4);");
            Sql("insert into XConfigDocumentsTypes (Id, KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, DocumentType, CashierFlow) values (912, 'T12', 0, 'T zone', 1, 2, 0, 1);");
            // 2 units at a net 20, of an item with a purchase net price of 4, for a customer of
            // zone 61.
            Sql("insert into DocumentsBodys (DocumentTypeId, EntityKeyId, ItemKeyId, CloseDate, Quantity, TotalNetAmount, CurrencyRate) values (912, 'Z1', 'Z1', '2018-06-05', 2, 20, 1);");
            var report = new SalesBySalesZoneReport();
            Set(report, "InitialDate", new Date(2018, 6, 1));
            Set(report, "EndDate", new Date(2018, 6, 30));
            report.Refresh();
            var zone = report.Values.Cast<SalesBySalesZoneData>().Single(x => x.SaleZoneId == 61);
            // Cost 2 × 4 = 8, profit 20 - 8 = 12, cost margin 12 / 8 = 150%, sales margin 12 / 20
            // = 60%.
            Assert.Equal(new[] { 20m, 8m, 12m, 150m, 60m }, new[] { zone.TotalSales, zone.TotalCost, zone.TotalProfit, zone.CostMargin, zone.SalesMargin });
        }

        [Fact]
        public void TerminalDiscountsOfAForeignCurrencySaleAreConvertedByItsRate()
        {
            Sql("insert into Items (KeyId, Description, InformativeTax, TaxOverProfit) values ('F1', 'Item', 0, 0);");
            Sql("insert into XConfigDocumentsTypes (Id, KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, DocumentType, CashierFlow) values (913, 'T13', 0, 'T foreign', 1, 2, 0, 1);");
            Sql("insert into DocumentsHeaders (Guid, DocumentTypeId, Number, CloseDate, Terminal, HasTaxIncludedPrices) values ('f1', 913, 1, '2017-02-10', 7, 1);");
            // 2 at 12.30 with 23% tax, 10% off (22.14, 4.14 of it tax), 5% off the payment, at a rate of 2:
            // (2 * 24.60 - 2 * 4.14 - 2 * 18.00) - 2 * 22.14 * 5% / 1.23 = 4.92 - 1.80
            Sql("insert into DocumentsBodys (DocumentGuid, DocumentTypeId, ItemKeyId, CloseDate, Quantity, RetailPrice, TaxValue, DiscountValue, PaymentDivisionDiscount, Total, TotalNetAmount, TotalTaxAmount, TotalAmount, CurrencyRate, ParentGuid) " +
                "values ('f1', 913, 'F1', '2017-02-10', 2, 12.30, 23, 10, 5, 22.14, 18, 4.14, 22.14, 2, '00000000-0000-0000-0000-000000000000');");
            var report = new TotalByTerminalReport();
            Set(report, "InitialDate", new Date(2017, 2, 1));
            Set(report, "EndDate", new Date(2017, 2, 28));
            report.Refresh();
            // 2 × 24.60 - 2 × 4.14 - 2 × 18.00 = 49.20 - 8.28 - 36.00 = 4.92, and 2 × 22.14 × 5% /
            // 1.23 = 2.214 / 1.23 = 1.80, so 4.92 - 1.80 = 3.12.
            Assert.Equal(3.12m, report.Values.Cast<TotalByTerminalData>().Single(x => x.Terminal == 7).TotalDiscounts);
        }

        [Fact]
        public void UserDefinedChartStoredWithItsSettingsIsListedAndRunsItsReportsQuery()
        {
            // The report query reads these types, so they must exist before the chart runs.
            Sql("insert into XConfigDocumentsTypes (Id, KeyId, Description) values (931, 'C01', 'C one'), (932, 'C02', 'C two');");
            var query = new DynamicReportData { Guid = Guid.NewGuid().ToString(), Name = "Types", Parameters = new List<DynamicReportParameter>(),
                Query = new ReportQuery { Sql = "select KeyId, Id from XConfigDocumentsTypes where KeyId like 'C0%' order by Id" } };
            new DynamicReportProvider<DynamicReportData>().Save(query, true);
            var chart = new DynamicChartData { Name = "Types chart" };
            // Each point takes KeyId as its argument and Id as its value, from the report named by
            // DynamicReportGuid.
            chart.SettingsEntity.Argument = "KeyId";
            chart.SettingsEntity.Value = "Id";
            chart.SettingsEntity.DynamicReportGuid = query.Guid;
            // The chart and its settings are saved by two separate providers, and both must
            // succeed.
            Assert.True(new DynamicReportProvider<DynamicChartData>().Save(chart, true) && new ConfigProvider().Save(chart.SettingsEntity));

            // The listing links the chart to its report by carrying the report's Guid in
            // ExtraData.
            Assert.Contains(DynamicReportDelegateProvider.GetDyamicCharts(), c => c.Guid == chart.Guid && c.ExtraData.Contains(query.Guid));
            var stored = new DynamicReportProvider<DynamicChartData>().Get(chart.Guid);
            // The settings of the stored chart are filled by a separate read through
            // ConfigProvider before the chart is built.
            new ConfigProvider().Get(stored.SettingsEntity);
            var run = new DynamicChart(stored);
            run.Refresh();
            var points = run.Series.Single().Values.Cast<DynamicChartReportData>().ToList();
            Assert.Equal(new object[] { "C01", "C02" }, points.Select(p => p.Argument));
            // Ordered by Id, C01 pairs with 931 and C02 with 932.
            Assert.Equal(new object[] { 931, 932 }, points.Select(p => p.Value));

            // exported and imported into a second database, the chart keeps its settings and draws its series there
            DbUniversal first = Db.CurrentDatabase, second = new DbUniversal(1, "root", "", "t_rep2_" + Guid.NewGuid().ToString("N").Substring(0, 10),
                "127.0.0.1", int.Parse(Environment.GetEnvironmentVariable("RALNORA_DB_PORT") ?? "3306"), "", "");
            try
            {
                // A new database, named with a random suffix and on the port from RALNORA_DB_PORT
                // or 3306, gets the program's schema first.
                second.Connection().InitializeDatabase(new RalnoRa.Start.ConsoleLogicUI());
                // The exports are read while the first database is still current, because the
                // switch comes two lines later.
                DynamicReportDelegateProvider.InsertDynamicReports(second, ExportDelegates.GetDynamicReports());
                DynamicReportDelegateProvider.InsertDynamicCharts(second, ExportDelegates.GetDynamicCharts());
                Db.CurrentDatabase = second;
                // Sql now writes to the second database, which needs the same types for the query
                // to return points.
                Sql("insert into XConfigDocumentsTypes (Id, KeyId, Description) values (931, 'C01', 'C one'), (932, 'C02', 'C two');");
                var imported = new DynamicReportProvider<DynamicChartData>().Get(chart.Guid);
                new ConfigProvider().Get(imported.SettingsEntity);
                run = new DynamicChart(imported);
                run.Refresh();
                Assert.Equal(new object[] { "C01", "C02" }, run.Series.Single().Values.Cast<DynamicChartReportData>().Select(p => p.Argument));
            }
            finally
            {
                // The first database is restored before the second is dropped, so the drop and
                // later tests run on it.
                Db.CurrentDatabase = first;
                first.ExecuteCommand("drop database if exists `" + second.Database + "`;");
            }
        }

        [Fact]
        public void XDFreeDetailSalesCountsALineWithSeveralReferencesOnceAndKeepsItForEachRecord()
        {
            string doc = Guid.NewGuid().ToString();
            // One sale line xl1 of document number 61, with a total of 100.
            Sql("insert into DocumentsBodys (Guid, DocumentGuid, DocumentTypeId, SerieId, Number, ItemKeyId, CloseDate, EntityKeyId, Total) values ('xl1', '" + doc + "', 1, 1, 61, 'X1', NOW(), '0', 100);");
            Sql("insert into DocumentExtraFieldReference (BaseTypeName, DetailGuid, DocGuid, ExtraFieldRegistryId) values " +
                "('XDfree02', 'xl1', '" + doc + "', 9), ('XDfree01', 'xl1', '" + doc + "', 5), ('XDfree01', 'xl1', '" + doc + "', 7);");
            var report = new XDFreeDetailSalesReport();
            // any record of the first table, then record 7 of it: the line once, with its own total
            foreach (int record in new[] { 0, 7 })
            {
                // Line xl1 has two references in the first table, records 5 and 7, and one in the
                // second; Single fails if those two references make the line appear twice.
                Set(report, "xdfreeid01", record);
                report.Refresh();
                Assert.Equal(100m, Assert.Single(report.Values.Cast<XDFreeDetailSalesData>(), x => x.Number == 61).Total);
            }
        }

        [Fact]
        public void YearlySalesByFamilyAddAGrandchildFamilyToItsRoot()
        {
            // Group 803 sits under 802, which sits under root 801.
            Sql("insert into ItemsGroups (Id, IdParent, Description) values (801, 0, 'Root'), (802, 801, 'Child'), (803, 802, 'Grandchild');");
            Sql("insert into XConfigDocumentsTypes (Id, KeyId, EntityType, Description, DocumentType, CashierFlow) values (905, 'T05', 0, 'T sale', 0, 1);");
            // 10 on the root and 5 on the grandchild, both today, so both fall in the current
            // year.
            Sql("insert into DocumentsBodys (DocumentTypeId, ItemGroupId, CloseDate, Total, TotalNetAmount, CurrencyRate) values (905, 801, CURDATE(), 10, 10, 1), (905, 803, CURDATE(), 5, 5, 1);");
            // The group cache is reloaded so the report knows the new hierarchy.
            GlobalVars.LoadListItemGroups();
            var report = new TotalYearlyByFamilySalesReport();
            report.Refresh();
            var rows = report.Values.Cast<TotalYearlyByFamilyReportData>().Where(x => x.ItemGroupId > 800).OrderBy(x => x.ItemGroupId);
            // Ordered 801, 802, 803: the root adds the grandchild's 5 to its own 10, and the child
            // and the grandchild each show 5.
            Assert.Equal(new[] { 15m, 5m, 5m }, rows.Select(x => x.Year_n));
        }

        [Fact]
        public void TotalPLUOfAllGroupsKeepsTheLinesOfAnItemWithNoGroup()
        {
            Sql("insert into Items (KeyId, Description, InformativeTax) values ('NG1', 'No group', 0);");
            Sql("insert into XConfigDocumentsTypes (Id, KeyId, EntityType, Description, DocumentType, CashierFlow) values (914, 'T14', 0, 'T sale', 0, 1);");
            Sql("insert into DocumentsHeaders (Guid, DocumentTypeId, Number, CloseDate) values ('ng1', 914, 1, CURDATE());");
            Sql("insert into DocumentsBodys (DocumentGuid, DocumentTypeId, ItemKeyId, ItemGroupId, CloseDate, Quantity, TotalAmount, CurrencyRate, ParentGuid) " +
                "values ('ng1', 914, 'NG1', 0, CURDATE(), 2, 5, 1, '" + Guid.Empty + "');");
            var report = new TotalSalesPLUReport();
            report.Refresh();
            // Quantity 2 shows the line is kept even though its item has no group.
            Assert.Equal(2m, Assert.Single(report.Values.Cast<TotalPLUData>(), x => x.ItemKeyId == "NG1").Quantity);
        }

        [Fact]
        public void TotalItemsPerTableListsTheItemsOfATableAndGathersTheRowsOfNoTable()
        {
            Sql("insert into Items (KeyId, Description) values ('TB1', 'Soup'), ('TB2', 'Cheese');");
            Sql("insert into XConfigDocumentsTypes (Id, KeyId, EntityType, Description, DocumentType, CashierFlow) values (915, 'T15', 0, 'T sale', 0, 1);");
            // Both lines are on table 71 today; the 0.5 checks that a fractional quantity passes
            // through unchanged.
            Sql("insert into DocumentsBodys (DocumentTypeId, ItemKeyId, SaleZoneAreaObjectId, CreationDate, Quantity, CurrencyRate, ParentGuid) values " +
                "(915, 'TB1', 71, CURDATE(), 2, 1, '" + Guid.Empty + "'), (915, 'TB2', 71, CURDATE(), 0.5, 1, '" + Guid.Empty + "');");
            var report = new TotalItemsPerTableReport();
            report.Refresh();
            // Table 71 holds both items, each with its own quantity.
            var table = Assert.Single(report.Values.Cast<TotalItemsPerTableData>(), x => x.Id == 71);
            Assert.Equal(new[] { "TB1", "TB2" }, table.Document.Select(x => x.ItemKeyId));
            Assert.Equal(new[] { 2m, 0.5m }, table.Document.Select(x => x.Quantity));

            // two rows of no table (a null table id) go together under table 0
            var rows = new System.Data.DataTable();
            // Columns added without a type hold strings, so the quantities and amounts below are
            // given as text.
            foreach (string column in new[] { "Id", "ItemKeyId", "Description", "Quantity", "TotalAmount", "Cost" })
                rows.Columns.Add(column);
            rows.Rows.Add(DBNull.Value, "TB1", "Soup", "1", "5", "2");
            rows.Rows.Add(DBNull.Value, "TB2", "Cheese", "1", "6", "3");
            // Both rows have DBNull as their table Id, so they produce one single entry.
            var none = Assert.Single(report.GetValuesFromDataTable(rows).Cast<TotalItemsPerTableData>());
            Assert.Equal(new[] { "TB1", "TB2" }, none.Document.Select(x => x.ItemKeyId));
            // The entry's total is the two TotalAmount values, 5 + 6 = 11.
            Assert.Equal(11m, none.Total);
        }

        [Fact]
        public void EntityCommunicationLogShowsARowWithNoDescriptor()
        {
            var rows = new System.Data.DataTable();
            // Built by hand: GetValuesFromDataTable maps the rows without touching the database.
            foreach (string column in new[] { "KeyId", "ComunicationDescriptor", "Subject" })
                rows.Columns.Add(column);
            rows.Rows.Add("C1", DBNull.Value, "Hello");
            rows.Rows.Add("C1", "SalesDocument 7", "Invoice");
            var log = new EntityCommunicationLogReport().GetValuesFromDataTable(rows).Cast<EntityCommunicationLogData>().ToList();
            // A null descriptor stays null and does not stop the mapping; the other is shown as
            // the report's display text.
            Assert.Equal(new[] { null, "Documento Venda" }, log.Select(x => x.CommunicationDescriptor));
            Assert.Equal(new[] { "Hello", "Invoice" }, log.Select(x => x.Subject));
        }

        [Fact]
        public void TotalPerOnlinePlatformGivesEachPlatformOfADayItsOwnRow()
        {
            string doc = Guid.NewGuid().ToString();
            Sql("insert into Items (KeyId, Description, InformativeTax) values ('P1', 'Pizza', 0);");
            Sql("insert into XConfigDocumentsTypes (Id, KeyId, EntityType, Description, DocumentType, CashierFlow) values (907, 'T07', 0, 'T sale', 0, 1);");
            Sql("insert into DocumentsHeaders (Guid, DocumentTypeId, Number, CloseDate) values ('" + doc + "', 907, 1, NOW());");
            Sql("insert into DocumentsBodys (Guid, DocumentGuid, DocumentTypeId, ItemKeyId, CloseDate, Quantity, ParentGuid) values " +
                "('op1', '" + doc + "', 907, 'P1', NOW(), 1, '" + Guid.Empty + "'), ('op2', '" + doc + "', 907, 'P1', NOW(), 2, '" + Guid.Empty + "');");
            // Rows of relation type 19 tag each line with its platform.
            Sql("insert into DocumentsReferences (DestinationBodyGuid, RelationType, Tag) values ('op1', 19, 'Glovo'), ('op2', 19, 'Uber');");
            var report = new TotalPerOnlinePlatformReport();
            report.Refresh();
            var rows = report.Values.Cast<TotalPerOnlinePlatformData>().OrderBy(x => x.Plataform).ToList();
            Assert.Equal(new[] { "Glovo", "Uber" }, rows.Select(x => x.Plataform));
            // Same item, document and day, yet each platform tag keeps its own quantity, 1 and 2.
            Assert.Equal(new[] { 1m, 2m }, rows.Select(x => x.Qnt));
        }

        [Fact]
        public void ReceiptsByEntityCountAPaymentOnceWhateverTheLinesOfItsReceipt()
        {
            string receipt = Guid.NewGuid().ToString();
            // A receipt type of entity type 1, with customer R5 of that same type.
            Sql("insert into XConfigDocumentsTypes (Id, KeyId, EntityType, Description, DocumentType, CashierFlow) values (906, 'T06', 1, 'T receipt', 2, 1);");
            Sql("insert into Entities (KeyId, Name, EntityType) values ('R5', 'Rita', 1);");
            Sql("insert into BusinessAccounts (Id, Name, Type) values (811, 'Bank R', 2);");
            // min(Id) picks a series that exists in the started database.
            Sql("insert into ReceiptsHeaders (Guid, DocumentTypeId, SerieId, EntityKeyId, CreationUserId, CreationDate, CurrencyRate) " +
                "select '" + receipt + "', 906, min(Id), 'R5', 1, NOW(), 1 from XConfigDocumentsSeries;");
            // Two body lines for one receipt.
            Sql("insert into ReceiptsBodys (DocumentGuid) values ('" + receipt + "'), ('" + receipt + "');");
            Sql("insert into ReceiptsPaymentDetails (DocumentGuid, NetAmount, CurrencyRate, PaymentTypeId) select '" + receipt + "', 40, 1, min(Id) from XConfigPaymentTypes;");
            Sql("insert into BusinessAccountLedger (DocumentGuid, BusinessAccountId, Amount) values ('" + receipt + "', 811, 40);");
            var report = new ReceiptsbyEntityReport();
            report.Refresh();
            // One payment of 40 on one ledger row; the two body lines must not turn it into 80.
            Assert.Equal(40m, Assert.Single(report.Values.Cast<ReceiptsEntityData>(), x => x.EntityKeyIds == "R5").Total);
        }

        [Fact]
        public void ProfitWithCompositionCostAddsTheComponentsCostAndLeavesOutDiscontinuedItems()
        {
            // PF1 is made of 3 of PF2; PF3 is discontinued.
            Sql("insert into Items (KeyId, Description, ItemType, PurchasePrice, PurchaseNetPrice, RetailPrice1, Discontinued) values " +
                "('PF1', 'Cake', 0, 10, 8, 25, 0), ('PF2', 'Flour', 0, 2, 1.5, 0, 0), ('PF3', 'Old', 0, 1, 1, 2, 1);" +
                "insert into ItemsComposition (ItemKeyId, CompositionKeyId, Quantity) values ('PF1', 'PF2', 3);");
            var report = new ProfitReport();
            Set(report, "IncludeCompositionCost", true);
            report.Refresh();
            var rows = report.Values.Cast<ProfitReportData>().Where(x => x.KeyId.StartsWith("PF")).ToList();
            // PF3 is missing because it is discontinued.
            Assert.Equal(new[] { "PF1", "PF2" }, rows.Select(x => x.KeyId));
            // 10 + 3 × 2 = 16: PF1's purchase price plus three times PF2's, using purchase prices
            // rather than the net prices 8 and 1.5.
            Assert.Equal(16m, rows[0].Cost);
        }

        [Fact]
        public void LeastSoldItemsAndGroupsCountOnlyTheSaleLines()
        {
            // LS1 has 2 on type 1 and 7 on type 6, and LS2 has 4 on type 15, all in group 951
            // today.
            Sql("insert into ItemsGroups (Id, Description) values (951, 'Least');" +
                "insert into Items (KeyId, Description, ItemType, GroupId) values ('LS1', 'Sold', 0, 951), ('LS2', 'Bought', 0, 951);" +
                "insert into DocumentsBodys (DocumentTypeId, CloseDate, ItemKeyId, ItemGroupId, Quantity) values " +
                "(1, now(), 'LS1', 951, 2), (6, now(), 'LS1', 951, 7), (15, now(), 'LS2', 951, 4);");
            var items = new ItemsLeastSoldReport();
            var groups = new ItemsGroupsLeastSoldReport();
            foreach (ReportBase report in new ReportBase[] { items, groups })
            {
                // Set infers T as DateTime from this argument, so the parameter has to be declared
                // as DateTime.
                Set(report, "NoSalesDate", DateTime.Today.AddMonths(-1));
                report.Refresh();
            }
            // the invoice (FAC) counts, the delivery note (GR) and the purchase (FTF) do not
            Assert.Equal(new[] { 2m, 0m }, items.Values.Cast<ItemsLeastSoldData>().Where(x => x.ItemKeyId.StartsWith("LS")).OrderBy(x => x.ItemKeyId).Select(x => x.Quantity));
            Assert.Equal(2m, groups.Values.Cast<ItemsGroupsLeastSoldData>().Single(x => x.ItemGroupId == 951).Quantity);
        }

        [Fact]
        public void MasterReportKeepsEachCustomerAndUserApartAndCountsAReceiptOnce()
        {
            // entity 1 ('0') with user 23 and entity 12 with user 3 both write "123" side by side
            Sql("insert into Users (Id, Name) values (3, 'U3'), (23, 'U23'); insert into Entities (Id, KeyId, EntityType, Name) values (12, '12', 0, 'Twelve');" +
                "insert into BusinessAccounts (Id, Name, Description) values (1, 'B1', 'Bank one');" +
                "insert into ReceiptsHeaders (DocumentTypeId, SerieId, Number, CreationDate, CreationUserId, EntityKeyId, Deleted, Guid) values " +
                "(9, 1, 1, now(), 23, '0', 0, 'mr1'), (9, 1, 2, now(), 3, '12', 0, 'mr2'), (22, 1, 3, now(), 3, '12', 0, 'mr3');" +
                "insert into ReceiptsPaymentDetails (DocumentGuid, NetAmount, CurrencyRate, PaymentTypeId) values ('mr1', 10, 1, 1), ('mr2', 20, 1, 1), ('mr3', 5, 1, 1);" +
                "insert into BusinessAccountLedger (DocumentGuid, BusinessAccountId) values ('mr1', 1), ('mr2', 1);" +
                "insert into ReceiptsBodys (DocumentGuid, CurrencyId) values ('mr1', 1), ('mr2', 1), ('mr2', 1), ('mr3', 1);");
            // mr1 is 10 for entity 0; mr2 is 20 for entity 12 with two body lines; mr3 is 5 of
            // type 22 with no ledger row.
            var report = new MasterReport();
            Set(report, "InitialEntity", "0");
            Set(report, "FinalEntity", "12");
            report.Refresh();
            var rows = report.Values.Cast<MasterData>().OrderBy(x => x.EntityKeyId).ToList();
            // One row for each customer, even though their combined entity and user ids read
            // alike.
            Assert.Equal(new[] { "0", "12" }, rows.Select(x => x.EntityKeyId));
            // the receipt of two lines counts once; the supplier payment (REF) is no other payment of the customer
            Assert.Equal(new[] { 10m, 20m }, rows.Select(x => x.Document.Single().TotalBank));
            Assert.Equal(new[] { 0m, 0m }, rows.Select(x => x.OtherPayments));

            // an alphanumeric customer key, in the range the report offers when keys are not sorted as numbers
            Sql("insert into Entities (Id, KeyId, EntityType, Name) values (13, 'C13', 0, 'Letters');" +
                "insert into ReceiptsHeaders (DocumentTypeId, SerieId, Number, CreationDate, CreationUserId, EntityKeyId, Deleted, Guid) values (9, 1, 4, now(), 3, 'C13', 0, 'mr4');" +
                "insert into ReceiptsPaymentDetails (DocumentGuid, NetAmount, CurrencyRate, PaymentTypeId) values ('mr4', 7, 1, 1);" +
                "insert into BusinessAccountLedger (DocumentGuid, BusinessAccountId) values ('mr4', 1);" +
                "insert into ReceiptsBodys (DocumentGuid, CurrencyId) values ('mr4', 1);");
            // C13 falls between A and ZZZZZZZZZ in text order.
            Set(report, "InitialEntity", "A");
            Set(report, "FinalEntity", "ZZZZZZZZZ");
            report.Refresh();
            // 7, from the single payment of mr4.
            Assert.Equal(7m, report.Values.Cast<MasterData>().Single(x => x.EntityKeyId == "C13").Document.Single().TotalBank);
        }

        [Fact]
        public void AReceiptPaidTwoWaysGivesEachPaymentTypeOnlyItsOwnBankAndAmount()
        {
            // 30 in cash to the till, 70 by cheque to the bank, the cheque with its bank details
            Sql("insert into XConfigPaymentTypes (Id, Description, PaymentMechanism) values (931, 'Cheque T', 'CH');" +
                "insert into Entities (KeyId, Name, EntityType) values ('P7', 'Paula', 1);" +
                "insert into BusinessAccounts (Id, Name, Type) values (821, 'Bank P', 2), (822, 'Till P', 1);" +
                "insert into ReceiptsHeaders (Guid, DocumentTypeId, SerieId, Number, EntityKeyId, EntityDescription, CreationUserId, CreationDate, Total, Deleted) values ('rp2', 9, 1, 4601, 'P7', 'Paula', 1, now(), 100, 0);" +
                "insert into ReceiptsPaymentDetails (DocumentGuid, NetAmount, CurrencyRate, PaymentTypeId) values ('rp2', 30, 1, 1), ('rp2', 70, 1, 931);" +
                "insert into BusinessAccountLedger (DocumentGuid, BusinessAccountId, Amount, PaymentTypeId) values ('rp2', 822, 30, 1), ('rp2', 821, 70, 931);" +
                "insert into PaymentBankDetails (Guid, DocumentTypeId, SerieId, Number, PaymenttypeId, BankKeyId, Amount) values ('rp2-ch', 9, 1, 4601, 931, 'BKP', 70);");
            // The range covers one customer, P7.
            var pivot = new ReceptorPivotReport();
            Set(pivot, "InitialCustomer", "P7");
            Set(pivot, "FinalCustomer", "P7");
            pivot.Refresh();
            // Each account gets only its own amount: 70 to the bank and 30 to the till.
            Assert.Equal(new[] { "Bank P 70", "Till P 30" }, pivot.Values.Cast<ReceptorPivotData>().Select(x => x.Description + " " + x.Total.ToString("0")).OrderBy(x => x));

            var issued = new ReceiptsIssuedByDatesReport();
            issued.Refresh();
            // The cheque row carries BKP and 70 from its bank details; the cash row, which has no
            // such details, carries no bank key and 0.
            Assert.Equal(new[] { "Cheque T BKP 70", "Dinheiro  0" }, issued.Values.Cast<ReceiptsIssuedByDatesData>().Where(x => x.Number == 4601)
                .Select(x => x.PaymentDescription + " " + x.BankKeyId + " " + x.Amount.ToString("0")).OrderBy(x => x));
        }

        [Fact]
        public void ItemContractSalesListsEachContractOfADocument()
        {
            // Two contracts, with maximums 50 and 70, on lines l1 and l2 of one document.
            Sql("insert into Items (KeyId, Description, ItemType) values ('KC1', 'Care plan', 0);" +
                "insert into DocumentsHeaders (Guid, DocumentTypeId, DocumentKeyId, SerieId, Number, CreationDate, EntityKeyId, Total, TotalNetAmount, InvoiceType) values " +
                "('6c0b2f0e-0000-4000-8000-000000000001', 1, 'FAC', 1, 61, now(), '0', 120, 100, 'FT');" +
                "insert into ItemContractRecord (Guid, ItemKeyId, EntityKeyId, DocumentGuid, DocumentDetailGuid, RecordDate, ExpiredDate, Max_Value, TaxInclude, Credited, FullyCharged, Inactive) values " +
                "('6c0b2f0e-0000-4000-8000-000000000002', 'KC1', '0', '6c0b2f0e-0000-4000-8000-000000000001', 'l1', now(), now() + interval 1 year, 50, 1, 0, 1, 0), " +
                "('6c0b2f0e-0000-4000-8000-000000000003', 'KC1', '0', '6c0b2f0e-0000-4000-8000-000000000001', 'l2', now(), now() + interval 1 year, 70, 1, 0, 1, 0);");
            GlobalVars.LoadListItems();
            var report = new ItemContractSalesReport();
            report.Refresh();
            // Both contracts of the document are listed.
            Assert.Equal(new[] { 50m, 70m }, report.Values.Cast<ItemContractSalesData>().Where(x => x.ItemKeyId == "KC1").Select(x => x.MaxValue).OrderBy(x => x));
        }

        [Fact]
        public void ItemContractReportsListAContractOfAnItemTheCacheDoesNotHold()
        {
            Sql("insert into Items (KeyId, Description, ItemType) values ('KC6', 'Care plan', 0);");
            // Loaded before KN6 exists, so the cache holds KC6 but not KN6.
            GlobalVars.LoadListItems();
            // the first contract's item is added after the items were loaded
            Sql("insert into Items (KeyId, Description, ItemType) values ('KN6', 'New plan', 0);" +
                "insert into DocumentsHeaders (Guid, DocumentTypeId, DocumentKeyId, SerieId, Number, CreationDate, EntityKeyId, InvoiceType) values " +
                "('6c0b2f0e-0000-4000-8000-000000000061', 1, 'FAC', 1, 62, now() - interval 1 minute, 'CC6', 'FT'), ('6c0b2f0e-0000-4000-8000-000000000062', 1, 'FAC', 1, 63, now(), 'CC6', 'FT');" +
                "insert into ItemContractRecord (Guid, ItemKeyId, EntityKeyId, DocumentGuid, DocumentDetailGuid, RecordDate, ExpiredDate, Max_Value) values " +
                "('6c0b2f0e-0000-4000-8000-000000000063', 'KN6', 'CC6', '6c0b2f0e-0000-4000-8000-000000000061', 'l1', now(), now() + interval 1 year, 30), " +
                "('6c0b2f0e-0000-4000-8000-000000000064', 'KC6', 'CC6', '6c0b2f0e-0000-4000-8000-000000000062', 'l2', now(), now() + interval 1 year, 40);");
            // KN6's document is dated a minute earlier than KC6's, and the expected order lists
            // KN6 first.
            var report = new ItemContractSalesByCustomerReport();
            Set(report, "Customer", "CC6");
            report.Refresh();
            // KN6 is still listed, with an empty description because the cache has no entry for
            // it; KC6 gets its cached description.
            Assert.Equal(new[] { "KN6 30 ", "KC6 40 Care plan" }, report.Values.Cast<ItemContractSalesBaseData>().Select(x => x.ItemKeyId + " " + x.MaxValue.ToString("0") + " " + x.ItemDescription));
            var sales = new ItemContractSalesReport();
            Set(sales, "Customer", "CC6");
            sales.Refresh();
            // The sales report keeps the same uncached contract, also with no description.
            Assert.Equal(new[] { "KN6 ", "KC6 Care plan" }, sales.Values.Cast<ItemContractSalesData>().Select(x => x.ItemKeyId + " " + x.ItemDescription));
        }

        /// <summary>
        /// Stands in for the wizard manager: it keeps the data it is given and returns no results.
        /// </summary>
        private class ReceiptsWizard : WizardFactory
        {
            public object Data;
            /// <summary>
            /// results is an out parameter, so it must be assigned even though the stub has nothing
            /// to return.
            /// </summary>
            public override void ShowManager(out List<object> results, object data) { Data = data; results = null; }
        }

        [Fact]
        public void MBReferencesReceiptWizardTakesAPaidReferenceWhoseDocumentTypeIsNotInTheTypeList()
        {
            // a paid reference to one document of type key ZZ9, which the global type list does not hold
            var reference = new MBReference(1, 61, 10m, DateTime.Now.AddDays(-1)) { RelatedGuid = Guid.NewGuid() };
            var data = new MBReferenceData { MBReference = reference, Documents = new List<SalesDocument> { new SalesDocument { DocumentKeyId = "ZZ9", DueValue = 10m } } };
            var wizard = new ReceiptsWizard();
            // Registered under the name the report asks for, so its request reaches this stub.
            RalnoRa.Framework.Services.WizardFactoryService.Register("GenerateMBReferencesReceiptsWizardManager", wizard);
            // VisibleDataRequest gets a handler that does nothing, so the report has one to call.
            var report = new MBReferencesReport { VisibleDataRequest = (s, e) => { } };
            report.SetDataSource(new List<MBReferenceData> { data });
            // The handler is private, so it is called through reflection with the command of the
            // generate button.
            typeof(MBReferencesReport).GetMethod("GenerateReceipts_WizardManager_Request", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(report, new object[] { new CommandParameter("GenerateReceipts_Wizard_bt") });
            // The wizard receives a list holding only this data, the same instance.
            Assert.Same(data, Assert.Single((List<MBReferenceData>)wizard.Data));
            // The data is also marked to generate a receipt.
            Assert.Equal(MBReferenceData.MbDocumentGenerationType.Receipt, data.DocumentGenerationType);
        }

        [Fact]
        public void ReportMenuFindsAButtonOfAPluginGroupByItsCommand()
        {
            // a report plug-in's group as ReportExtensions.GetMenuOptions gathers it: buttons straight in the group and one in a nested group
            var group = new MenuGroup("plugin", "Plug-in");
            var send = new MenuButton("send", "Send", "SendCmd");
            // HaveMainButton makes the split button a button in its own right, with PDF beneath
            // it.
            var export = new SplitMenuButton("export", "Export", "ExportCmd") { HaveMainButton = true };
            var pdf = new MenuButton("pdf", "PDF", "PdfCmd");
            var nested = new MenuGroup("more", "More");
            var print = new MenuButton("print", "Print", "PrintCmd");
            export.Items.Add(pdf);
            nested.Items.Add(print);
            group.Items.Add(send);
            group.Items.Add(export);
            group.Items.Add(nested);
            var menu = new MenuGroups();
            menu.Items.Add(group);

            // FindButton must reach buttons directly in the group, the split button's own command,
            // its items and those of the nested group; an unknown command gives null.
            Assert.Same(send, menu.FindButton("SendCmd"));
            Assert.Same(export, menu.FindButton("ExportCmd"));
            Assert.Same(pdf, menu.FindButton("PdfCmd"));
            Assert.Same(print, menu.FindButton("PrintCmd"));
            Assert.Null(menu.FindButton("NoCmd"));
        }
    }
}
