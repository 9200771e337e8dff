/*
 * Checks the AO audit file of the day's sales, built from sales entered through the
 * DocsSalesDatabase helpers NewSale and AddLines. One test runs a SendSaftTask into a temp folder
 * and reads back the entry count, the totals, the line numbering and one invoice. The other links
 * the third sale's line to a line of the first sale and to the second sale as a whole through
 * documentsreferences. It then exports with SaftAOExportationManager and checks that the line
 * lists both origins.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RalnoRa.Business;
using RalnoRa.Business.SAFT;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// SAF-T (AO) export: the licence is invalid here (country code 0, not 351), so the scheduled
    /// SendSaftTask takes its Angola path (SaftAOExportationManager) with no licence check passed. Sales are
    /// entered through SalesDocumentManager on the program's own schema.
    /// </summary>
    [Collection("IniFile")]
    public class BusinessSaftAOTests : DocsSalesDatabase
    {
        /// <summary>
        /// The AO file's namespace; every element lookup below is made in it.
        /// </summary>
        private static readonly XNamespace Ns = "urn:OECD:StandardAuditFile-Tax:AO_1.01_01";

        [Fact]
        public void TheDaysSalesAreExportedToAnAOAuditFile()
        {
            var first = NewSale(1);
            // Quantities 2 to 5 are added after the line NewSale(1) starts with, so the first
            // invoice holds quantities 1 to 5.
            AddLines(first, 2, 3, 4, 5);
            Assert.True(first.Save());
            var second = NewSale(2);
            Assert.True(second.Save());
            string directory = Path.Combine(Path.GetTempPath(), "saftao_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                // A StartTime of today makes the task export today's sales into the temp
                // directory.
                var task = new SendSaftTask(new SendSaftSettings { Directory = directory }) { StartTime = DateTime.Today };
                var response = task.Execute(); // exports, then validates the file it wrote (ValidateSAFT)
                Assert.True(response.Success, string.Join("\n", response.ErrorList));

                // Exactly one file must match the name pattern.
                var file = XDocument.Load(Directory.GetFiles(directory, "SAFT_AO_VENDAS_*.xml").Single());
                var invoices = file.Root.Element(Ns + "SourceDocuments").Element(Ns + "SalesInvoices");
                Assert.Equal("2", invoices.Element(Ns + "NumberOfEntries").Value);
                // Both sales together give two entries and a credit total of 170.00.
                Assert.Equal("170.00", invoices.Element(Ns + "TotalCredit").Value);
                // the lines of the first sale in the order entered, numbered so
                Assert.Equal(Enumerable.Range(1, 5).Select(n => n + ":" + n), invoices.Element(Ns + "Invoice").Elements(Ns + "Line").Select(x => x.Element(Ns + "LineNumber").Value + ":" + x.Element(Ns + "Quantity").Value));
                var b = second.CurrentDocument;
                // The second sale is found by its InvoiceNo, made of the document key, the series
                // and the number.
                var invoice = invoices.Elements(Ns + "Invoice").Single(x => x.Element(Ns + "InvoiceNo").Value == b.DocumentKeyId + " " + b.Series + "/" + b.Number);
                Assert.Equal("FT", invoice.Element(Ns + "InvoiceType").Value);
                Assert.Equal("B1", invoice.Element(Ns + "Line").Element(Ns + "ProductCode").Value);
                // NewSale(2) gives a single line of product B1 with quantity 2, for a gross total
                // of 24.60.
                Assert.Equal("2", invoice.Element(Ns + "Line").Element(Ns + "Quantity").Value);
                Assert.Equal("24.60", invoice.Element(Ns + "DocumentTotals").Element(Ns + "GrossTotal").Value);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void ALineFromALineAndFromAWholeDocumentListsBothOrderReferences()
        {
            var sales = new[] { NewSale(1), NewSale(2), NewSale(3) };
            foreach (var sale in sales)
                Assert.True(sale.Save());
            // Reads the Guid of a sale's body line from the first column of the row returned for
            // that document.
            Func<int, string> lineOf = i => _db.GetDataRow("select Guid from documentsbodys where DocumentGuid = @p_guid;", _db.CreateParameter("@p_guid", sales[i].CurrentDocument.Guid.ToString()))[0].ToString();
            // the third sale's line comes from the first sale's line and from the second sale as a whole (no date of its own)
            for (int i = 0; i < 2; i++)
                _db.ExecuteCommand("insert into documentsreferences (DestinationBodyGuid, DestinationDocumentGuid, OriginBodyGuid, OriginDocumentGuid, RelationType) values (@p_line, @p_doc, @p_originLine, @p_origin, @p_type);",
                    _db.CreateParameter("@p_line", lineOf(2)), _db.CreateParameter("@p_doc", sales[2].CurrentDocument.Guid.ToString()), _db.CreateParameter("@p_originLine", i == 0 ? lineOf(0) : null),
                    _db.CreateParameter("@p_origin", sales[i].CurrentDocument.Guid.ToString()), _db.CreateParameter("@p_type", (int)DocumentRelationType.ReferenceOrigin));
            string directory = Path.Combine(Path.GetTempPath(), "saftao_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                // Exports the sales of today only, straight through the manager and without the
                // task.
                Assert.True(new SaftAOExportationManager(DateTime.Today, DateTime.Today, directory, "999999990").ExportSalesAuditFile());

                var file = XDocument.Load(Directory.GetFiles(directory, "SAFT_AO_VENDAS_*.xml").Single());
                var invoices = file.Root.Element(Ns + "SourceDocuments").Element(Ns + "SalesInvoices");
                // The third sale's line is picked by its quantity of 3, which comes from
                // NewSale(3).
                var line = invoices.Elements(Ns + "Invoice").Single(x => x.Element(Ns + "Line").Element(Ns + "Quantity").Value == "3").Element(Ns + "Line");
                // The origins are compared in sorted order, each built from the document key,
                // SerieId and number of the first two sales.
                Assert.Equal(sales.Take(2).Select(x => x.CurrentDocument).Select(d => d.DocumentKeyId + " " + d.SerieId + "/" + d.Number),
                    line.Elements(Ns + "OrderReferences").Select(x => x.Element(Ns + "OriginatingON").Value).OrderBy(x => x));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
