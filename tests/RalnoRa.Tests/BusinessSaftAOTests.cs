using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// SAF-T (AO) export (J26): the licence is invalid here (country code 0, not 351), so the scheduled
    /// SendSaftTask takes its Angola path (SaftAOExportationManager) with no licence check passed. Sales are
    /// entered through SalesDocumentManager on the program's own schema.
    /// </summary>
    [Collection("IniFile")]
    public class BusinessSaftAOTests : DocsSalesDatabase
    {
        private static readonly XNamespace Ns = "urn:OECD:StandardAuditFile-Tax:AO_1.01_01";

        [Fact]
        public void TheDaysSalesAreExportedToAnAOAuditFile()
        {
            var first = NewSale(1);
            AddLines(first, 2, 3, 4, 5);
            Assert.True(first.Save());
            var second = NewSale(2);
            Assert.True(second.Save());
            string directory = Path.Combine(Path.GetTempPath(), "saftao_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                var task = new SendSaftTask(new SendSaftSettings { Directory = directory }) { StartTime = DateTime.Today };
                var response = task.Execute(); // exports, then validates the file it wrote (ValidateSAFT)
                Assert.True(response.Success, string.Join("\n", response.ErrorList));

                var file = XDocument.Load(Directory.GetFiles(directory, "SAFT_AO_VENDAS_*.xml").Single());
                var invoices = file.Root.Element(Ns + "SourceDocuments").Element(Ns + "SalesInvoices");
                Assert.Equal("2", invoices.Element(Ns + "NumberOfEntries").Value);
                Assert.Equal("170.00", invoices.Element(Ns + "TotalCredit").Value);
                // the lines of the first sale in the order entered, numbered so
                Assert.Equal(Enumerable.Range(1, 5).Select(n => n + ":" + n), invoices.Element(Ns + "Invoice").Elements(Ns + "Line").Select(x => x.Element(Ns + "LineNumber").Value + ":" + x.Element(Ns + "Quantity").Value));
                var b = second.CurrentDocument;
                var invoice = invoices.Elements(Ns + "Invoice").Single(x => x.Element(Ns + "InvoiceNo").Value == b.DocumentKeyId + " " + b.Series + "/" + b.Number);
                Assert.Equal("FT", invoice.Element(Ns + "InvoiceType").Value);
                Assert.Equal("B1", invoice.Element(Ns + "Line").Element(Ns + "ProductCode").Value);
                Assert.Equal("2", invoice.Element(Ns + "Line").Element(Ns + "Quantity").Value);
                Assert.Equal("24.60", invoice.Element(Ns + "DocumentTotals").Element(Ns + "GrossTotal").Value);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
