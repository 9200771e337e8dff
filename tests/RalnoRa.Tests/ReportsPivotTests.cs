/*
 * Saves sales, a purchase, ledger movements and a budget through the program's providers and
 * managers, then refreshes reports and compares their fields, rows and chart points with figures
 * worked out from those inputs. The first test changes the static current user only for the saves
 * and restores it in finally. Both tests reload the global lists that cache the rows they wrote
 * before any report reads them.
 */
using System;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Business;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// A pivot report and a chart-with-table report over data the program's own managers and providers entered.
    /// </summary>
    [Collection("IniFile")]
    public class ReportsPivotTests : DocsSalesDatabase
    {
        [Fact]
        public void SalesBySalesmanPivotsTheSavedSalesOfTheSignedInUser()
        {
            UserBE previous = SystemSettings.CurrentUser;
            // Item B1's costs are set before any sale exists, so each sale line saved later
            // carries last cost 4 and average 3.5, which the last assertion of the test checks.
            var item = new ItemProvider(_db).Get("B1");
            item.PurchaseNetPrice = 4m;
            item.AverageCostPrice = 3.5m;
            Assert.True(new ItemProvider(_db).Save(item, false));
            try
            {
                // Sales saved while user 1 is current are booked to salesman 1, whom the pivot row
                // names Admin.
                SystemSettings.CurrentUser = new UserProvider(_db).Get(1);
                // an invoice (FAC) and a simplified invoice (FS) to a stored customer, both unpaid
                new EntityProvider(_db).Save(new Entity { KeyId = "C1", Name = "Ana" }, true);
                GlobalVars.LoadListCustomers();
                // Looks the type up by its key in the global type list, where Single throws if the
                // key is absent or repeated, then sets customer C1 and saves; && stops at the
                // first step that returns false.
                bool Save(SalesDocumentManager sale, string type) => sale.SetType(GlobalVars.GlobalListXConfigDocumentsTypes.Single(t => t.KeyId == type).Id)
                    && sale.SetEntity(new EntityProvider(_db).Get("C1")) && sale.Save();
                Assert.True(Save(NewSale(2), "FAC"));
                Assert.True(Save(NewSale(3), "FS"));
                // The purchase gets no type or customer here and must stay out of every sales
                // figure below.
                Assert.True(NewSale(4, EDocumentType.Purchase).Save());
            }
            finally
            {
                SystemSettings.CurrentUser = previous;
            }
            var report = new SalesBySalesmanReport();
            report.Refresh();

            // salesman in rows, item in columns, period as filter, amounts as data: each field a value of the rows
            Assert.Equal(PivotFieldArea.RowArea, report.Fields.Single(f => f.FieldName == "SalesmanName").Area);
            Assert.Equal(new[] { "Quantity", "Total", "TotalNetAmount", "TotalTaxAmount" }, report.Fields.Where(f => f.Area == PivotFieldArea.DataArea).Select(f => f.FieldName));
            Assert.All(report.Fields, f => Assert.NotNull(report.ValuesType.GetProperty(f.FieldName)));

            // the two sales, not the purchase
            var row = Assert.Single(report.Values.Cast<SalesBySalesmanData>());
            // Quarter uses integer division: August gives (8 + 2) / 3 = 3.
            Assert.Equal(new object[] { "B1", "Bolo", 1, "Admin", DateTime.Today.Year, (DateTime.Today.Month + 2) / 3, DateTime.Today.Month },
                new object[] { row.ItemKeyId, row.ItemDescription, row.SalesmanId, row.SalesmanName, row.Year, row.Quarter, row.Month });
            // 5 units at 12.3 give 61.5, which splits into 50 net and 11.5 tax; split 2 : 3
            // between the two sales, that gross gives the due values 24.6 and 36.9 checked next.
            Assert.Equal(new[] { 5m, 61.5m, 50m, 11.5m }, new[] { (decimal)row.Quantity, row.Total, row.TotalNetAmount, row.TotalTaxAmount });

            // the pending list (all entity types) shows the customer's two unpaid sales
            var pending = new ListingPendingReport();
            pending.Refresh();
            Assert.Equal(new[] { 24.6m, 36.9m }, pending.Values.Cast<ListingPendingData>().Where(x => x.KeyId == "C1").Select(x => x.DueValue).OrderBy(x => x));

            // each saved sale line carries the item's costs: last (its net purchase price) and average
            var lines = new DetailSalesReport(EDocumentType.Sales);
            lines.Refresh();
            // Two sale lines, each flattened as last cost then average cost, give 4, 3.5, 4, 3.5.
            Assert.Equal(new[] { 4m, 3.5m, 4m, 3.5m }, lines.Values.Cast<DetailSalesData>().SelectMany(l => new[] { l.LastCostPrice, l.AverageCostPrice }));
        }

        [Fact]
        public void HeadingChartTableGivesTheYearsOfAHeadingAndChartsTheSelectedYearAgainstItsBudget()
        {
            new AccountHeadingBO().DbInsert(new AccountHeadingBE { Id = 71, Name = "Rent" });
            var ledger = new BusinessAccountLedgerProvider(_db);
            // Every movement goes to business account 1 as an outlet on the 10th of a month of
            // 2025.
            Action<int, BalanceTypes, decimal, int> move = (heading, balance, amount, month) => ledger.Save(new BusinessAccountLedgerBE { BusinessAccountId = 1, AccountHeadingId = heading, BalanceType = balance, Amount = amount, MovementType = CashierMovementType.Outlet, CreationDate = new DateTime(2025, month, 10) });
            move(71, BalanceTypes.credit, 100m, 1);
            move(71, BalanceTypes.debit, 30m, 3);
            move(72, BalanceTypes.credit, 999m, 1);
            var budgets = new BudgetProvider(_db);
            // The 2025 budget plans 80 for January with T1 1 and 10 for March with T3 2, which the
            // chart turns into -10.
            Assert.True(budgets.Save(new BusinessAccountBudget { Id = budgets.GetNextFreeId(), BudgetId = budgets.GetNextFreeBudgetId(), Year = 2025, EntityId = 71, EntityDescription = "AccountHeadings", M1 = 80m, T1 = 1, M3 = 10m, T3 = 2 }, true));
            GlobalVars.LoadListBusinessAccount();
            GlobalVars.LoadListAccountHeading();
            GlobalVars.LoadListAccountCategories();

            var report = new HeadingChartTableReport();
            ((ReportParameterList<int>)report.ParameterGroups.SelectMany(g => g.Parameters).Single(p => p.Name == "AccountHeading")).Value = 71;
            report.Refresh();
            var year = Assert.Single(report.Values.Cast<HeadingTableData>());
            // A credit of 100 in January and a debit of 30 in March give M1 100, M2 0, M3 -30 and
            // Total 70; heading 72's 999 is left out.
            Assert.Equal(new[] { 2025m, 100m, 0m, -30m, 70m }, new[] { year.Year, year.M1, year.M2, year.M3, year.Total });

            // the selected year against its budget (a T of 2 is a debit) and the running balance of the two
            report.SelectedRow = year;
            // SelectedRow is set before RefreshChart so the chart has a year to draw.
            report.RefreshChart();
            Assert.Equal(3, report.Series.Count);
            // Months are 1-based and series values 0-based, hence month - 1.
            Func<int, int, decimal> point = (series, month) => ((HeadingChartData)report.Series[series].Values[month - 1]).Total;
            // Series 0 holds the actual 100 and -30, series 1 the budget 80 and -10, and series 2
            // the running difference: 100 - 80 = 20 in January, and (100 - 30) - (80 - 10) = 0 by
            // March.
            Assert.Equal(new[] { 100m, -30m, 80m, -10m, 20m, 0m }, new[] { point(0, 1), point(0, 3), point(1, 1), point(1, 3), point(2, 1), point(2, 3) });
        }
    }
}
