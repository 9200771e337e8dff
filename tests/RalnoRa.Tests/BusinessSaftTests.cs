/*
 * Tests SAF-T (PT) export and validation on the sales schema that DocsSalesDatabase provides. The
 * two export tests save sales, export the current month into a new temporary directory, and read
 * the XML back with LINQ to XML, so every lookup goes through the shared namespace. The validation
 * test writes a header row straight into the database. It then runs SaftValidationManager over a
 * month that holds that row and over one that does not, and deletes the row afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RalnoRa.Business.SAFT;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// SAF-T (PT) export to a file through SaftExportationManager and SaftDocumentProvider on the
    /// program's own schema, with sales entered through SalesDocumentManager.
    /// </summary>
    [Collection("IniFile")]
    public class BusinessSaftTests : DocsSalesDatabase
    {
        /// <summary>
        /// Every element of the exported file lives in this namespace, so a lookup by bare name
        /// returns null and the chained Element calls throw.
        /// </summary>
        private static readonly XNamespace Ns = "urn:OECD:StandardAuditFile-Tax:PT_1.04_01";

        [Fact]
        public void ExportOfAPeriodWritesAValidAuditFile()
        {
            // The assertions below take NewSale(q) to give a sale whose first line has quantity q,
            // and AddLines to add one line per quantity given, so this sale has quantities 1 to 5.
            var sale = NewSale(1);
            AddLines(sale, 2, 3, 4, 5);
            Assert.True(sale.Save());
            for (int quantity = 2; quantity <= 3; quantity++)
                Assert.True(NewSale(quantity).Save());
            // The period runs from the first to the last day of this month (first day, plus a
            // month, minus a day). For June 2025 that is 2025-06-01 to 2025-06-30, so it holds
            // today's date.
            var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // A directory named by a new Guid keeps runs apart, and the finally block deletes it
            // with its contents even when an assertion fails.
            string directory = Path.Combine(Path.GetTempPath(), "saft_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                var manager = new SaftExportationManager(false, SaftPTVersion.Version_1_04, false, null,
                    month, month.AddMonths(1).AddDays(-1), directory, "999999990");
                var messages = new List<string>();

                // The messages become the failure text, and the next line also requires a
                // successful export to report none.
                Assert.True(manager.Export("0000", "saft.xml", messages, false), string.Join("\n", messages));
                Assert.Empty(messages);
                Assert.True(manager.ValidateSAFT("saft.xml"));

                var file = XDocument.Load(Path.Combine(directory, "saft.xml")).Root;
                var invoices = file.Element(Ns + "SourceDocuments").Element(Ns + "SalesInvoices");
                Assert.Equal("3", invoices.Element(Ns + "NumberOfEntries").Value);
                // This takes only the first line's quantity of each invoice. String sorting gives
                // numeric order here because each quantity is one digit.
                Assert.Equal(new[] { "1", "2", "3" }, invoices.Elements(Ns + "Invoice").Select(x => x.Element(Ns + "Line").Element(Ns + "Quantity").Value).OrderBy(q => q));
                // the lines of the first sale in the order entered, numbered so
                Assert.Equal(Enumerable.Range(1, 5).Select(n => n + ":" + n), invoices.Element(Ns + "Invoice").Elements(Ns + "Line").Select(x => x.Element(Ns + "LineNumber").Value + ":" + x.Element(Ns + "Quantity").Value));
                Assert.Equal("B1", file.Element(Ns + "MasterFiles").Element(Ns + "Product").Element(Ns + "ProductCode").Value);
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
            var db = RalnoRa.Data.Db.CurrentDatabase;
            // Returns the Guid column of the first body row of sale i; each of these sales is
            // taken to have a single line.
            Func<int, string> lineOf = i => db.GetDataRow("select Guid from documentsbodys where DocumentGuid = @p_guid;", db.CreateParameter("@p_guid", sales[i].CurrentDocument.Guid.ToString()))[0].ToString();
            // the third sale's line comes from the first sale's line and from the second sale as a whole (no date of its own)
            for (int i = 0; i < 2; i++)
                db.ExecuteCommand("insert into documentsreferences (DestinationBodyGuid, DestinationDocumentGuid, OriginBodyGuid, OriginDocumentGuid, RelationType) values (@p_line, @p_doc, @p_originLine, @p_origin, @p_type);",
                    db.CreateParameter("@p_line", lineOf(2)), db.CreateParameter("@p_doc", sales[2].CurrentDocument.Guid.ToString()), db.CreateParameter("@p_originLine", i == 0 ? lineOf(0) : null),
                    db.CreateParameter("@p_origin", sales[i].CurrentDocument.Guid.ToString()), db.CreateParameter("@p_type", (int)RalnoRa.Entities.DocumentRelationType.ReferenceOrigin));
            // With ReferenceOrigin, a row with OriginBodyGuid set links line to line, and a row
            // with it null links the line to the whole origin document. The export should list an
            // OrderReferences entry for each.
            var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            string directory = Path.Combine(Path.GetTempPath(), "saft_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                var manager = new SaftExportationManager(false, SaftPTVersion.Version_1_04, false, null,
                    month, month.AddMonths(1).AddDays(-1), directory, "999999990");
                var messages = new List<string>();
                Assert.True(manager.Export("0000", "saft.xml", messages, false), string.Join("\n", messages));

                var invoices = XDocument.Load(Path.Combine(directory, "saft.xml")).Root.Element(Ns + "SourceDocuments").Element(Ns + "SalesInvoices");
                // Finds the third sale as the invoice whose first line has quantity 3; Single
                // fails the test unless exactly one invoice matches.
                var line = invoices.Elements(Ns + "Invoice").Single(x => x.Element(Ns + "Line").Element(Ns + "Quantity").Value == "3").Element(Ns + "Line");
                // Expected identifiers are DocumentKeyId, a space, SerieId, a slash and Number.
                // They stay in save order while the exported ones are sorted, so the first sale's
                // identifier must sort first.
                Assert.Equal(sales.Take(2).Select(x => x.CurrentDocument).Select(d => d.DocumentKeyId + " " + d.SerieId + "/" + d.Number),
                    line.Elements(Ns + "OrderReferences").Select(x => x.Element(Ns + "OriginatingON").Value).OrderBy(x => x));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void ValidationListsAHeaderWithoutLines()
        {
            var db = RalnoRa.Data.Db.CurrentDatabase;
            string guid = Guid.NewGuid().ToString();
            // A header with no body rows, dated 2025-06-10, with DocumentKeyId FT, SerieId 1 and
            // Number 77, which the validation reports as FT 1/77.
            db.ExecuteCommand(
                "insert into documentsheaders (Terminal, NumDocCx, Session, Shift, SaleZoneAreaObjectId, SerieId, Number, OsDate, CreationDate, CreationUserId, " +
                "EntityKeyId, CurrencyId, CurrencyRate, PaymentType, DocumentTypeId, Guid, CashierFlow, Total, TotalNetAmount, TotalTaxAmount, NumberPersons, HasTaxIncludedPrices, DocumentKeyId) " +
                "values (1, 1, 1, 1, 0, 1, 77, '2025-06-10', '2025-06-10', 1, '0', 1, 1, 1, 1, @p_guid, 1, 12.3, 10, 2.3, 0, 1, 'FT');", db.CreateParameter("@p_guid", guid));
            try
            {
                var errors = new SaftValidationManager(db, new DateTime(2025, 6, 1), new DateTime(2025, 6, 30)).RunAllValidations();
                // July 2025 must return no rows at all, so no other document in that month may
                // fail a validation.
                var clean = new SaftValidationManager(db, new DateTime(2025, 7, 1), new DateTime(2025, 7, 31)).RunAllValidations();

                Assert.Contains("FT 1/77", errors.Rows.Cast<DataRow>().Select(r => r["DocumentIdentifier"].ToString()));
                Assert.Equal(0, clean.Rows.Count);
            }
            finally
            {
                // Removes the inserted header by its Guid so it does not stay behind.
                db.ExecuteCommand("delete from documentsheaders where Guid = @p_guid;", db.CreateParameter("@p_guid", guid));
            }
        }
    }
}
