using System;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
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
            try
            {
                SystemSettings.CurrentUser = new UserProvider(_db).Get(1);
                Assert.True(NewSale(2).Save());
                Assert.True(NewSale(3).Save());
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
            Assert.Equal(new object[] { "B1", "Bolo", 1, "Admin", DateTime.Today.Year, (DateTime.Today.Month + 2) / 3, DateTime.Today.Month },
                new object[] { row.ItemKeyId, row.ItemDescription, row.SalesmanId, row.SalesmanName, row.Year, row.Quarter, row.Month });
            Assert.Equal(new[] { 5m, 61.5m, 50m, 11.5m }, new[] { (decimal)row.Quantity, row.Total, row.TotalNetAmount, row.TotalTaxAmount });
        }
    }
}
