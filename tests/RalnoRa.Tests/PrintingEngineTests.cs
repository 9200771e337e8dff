using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RalnoRa.CupponPrinting;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Engines;
using RalnoRa.Utils.Printing;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// A report printed through the layout engine: the report's own GetGenericReport (run on a
    /// database the start created) filled by Engine.Process into a layout read from a layout file,
    /// and the filled script printed on an ESC/POS printer whose port is a plain file standing for
    /// the printer device. Then the rule for a list of documents and the printed parameters.
    /// </summary>
    [Collection("IniFile")]
    public class PrintingEngineTests : IClassFixture<StartedDatabase>
    {
        [Fact]
        public void ReportPrintedThroughItsLayoutHoldsTheReportFiguresWhereTheLayoutPutsThem()
        {
            Db.CurrentDatabase.ExecuteCommand("set session sql_mode = ''; insert into Items (KeyId, Description, InformativeTax) values ('P1', 'Item', 0); " +
                "insert into XConfigDocumentsTypes (Id, KeyId, EntityType, Description, CheckingAccountFlow, StockFlow, DocumentType, CashierFlow, InvoiceType) values (911, 'P11', 0, 'P invoice', 1, 2, 0, 1, 'FT'); " +
                "insert into DocumentsHeaders (Guid, DocumentTypeId, Number, CloseDate) values ('p1', 911, 1, '2022-03-10'); " +
                "insert into DocumentsBodys (DocumentGuid, DocumentTypeId, ItemKeyId, Quantity, CloseDate, TaxId, TaxValue, TotalNetAmount, TotalTaxAmount, TotalAmount) values " +
                "('p1', 911, 'P1', 1, '2022-03-10', 1, 23, 100, 23, 123), ('p1', 911, 'P1', 2, '2022-03-10', 1, 23, 10, 2.3, 12.3);");
            var report = new AccountancyByDayReport();
            foreach (var p in report.ParameterGroups.SelectMany(g => g.Parameters))
            {
                if (p.Name == "InicialDate") ((ReportParameter<Date>)p).Value = new Date(2022, 3, 1);
                if (p.Name == "FinalDate") ((ReportParameter<Date>)p).Value = new Date(2022, 3, 31);
            }
            report.Refresh();

            string port = Path.Combine(Path.GetTempPath(), "engine_" + Guid.NewGuid().ToString("N"), "dev", "lp0");
            Directory.CreateDirectory(Path.GetDirectoryName(port));
            try
            {
                // the layout file as the layouts are exported and imported
                string script = "<<FONTBOLD=TRUE>>\nTaxes <<Summary.InitialDate.Format(yyyy-MM-dd)>> to <<Summary.FinalDate.Format(yyyy-MM-dd)>>\n" +
                    "<<FONTBOLD=FALSE>>\nVAT <<Summary.Tax1.Value.Format(0)>>%: <<Summary.Tax1.TaxAmount.Format(0.00)>>\nDays: <<Summary.AccountancyByDayData.Count>>\n";
                string file = Path.Combine(Path.GetDirectoryName(port), "taxes.layout");
                LayoutSerializer.Serialize(new Layout { Name = "Taxes", EntityType = typeof(AccountancyByDayReport), ContentType = LayoutProjectType.Dok, Content = new MemoryStream(Encoding.UTF8.GetBytes(script)) }, file);
                var filled = Engine.Process(report.GetGenericReport(), LayoutSerializer.Deserialize(file).Single());

                new CupponPrinter(new XConfigDocumentsPrintersBE { DriverId = 2, Port = port }).Print(Assert.Single(filled.Values).Content, null);
                string job = File.ReadAllText(port, Encoding.GetEncoding(28591));
                Assert.Contains("\x1b" + "E\x01" + "Taxes 2022-03-01 to 2022-03-31\n", job);
                Assert.Contains("VAT 23%: " + 25.3m.ToString("0.00") + "\n", job);
                Assert.Contains("Days: 1\n", job);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(port)), true);
            }
        }

        [Fact]
        public void AListOfDocumentsFillsOneLayoutEachAndParameterMarkersTakeTheGivenValues()
        {
            var documents = new List<SalesDocument> { new SalesDocument { Number = 7, Entity = new Entity { Name = "Ana" } }, new SalesDocument { Number = 8, Entity = new Entity { Name = "Rui" } } };
            var layout = new Layout(LayoutTypes.Email) { Name = "Invoice <<Doc.Number>>", Content = new MemoryStream(Encoding.UTF8.GetBytes("Dear <<Doc.Entity.Name>>, from <<Parameter.Store>>.")) };

            var filled = Engine.Process(documents, layout, new List<ReportPrintParameter> { new ReportPrintParameter("Store", "Lisboa") });
            Assert.Equal(new[] { "Invoice 7", "Invoice 8" }, documents.Select(d => filled[d].Subject));
            Assert.Equal(new[] { "Dear Ana, from Lisboa.", "Dear Rui, from Lisboa." }, documents.Select(d => filled[d].Content));

            // printed without parameters, the parameter marker is left empty rather than filled from the document
            var unparameterised = Engine.Process(documents, layout);
            Assert.Equal(new[] { "Dear Ana, from .", "Dear Rui, from ." }, documents.Select(d => unparameterised[d].Content));
        }

        [Fact]
        public void LayoutContentReadFromAReadOnlyStreamKeepsItsBytes()
        {
            // a layout's content as a file or a database blob hands it over: a stream that can be read but not written
            byte[] stored = { 0x50, 0x4B, 0x03, 0x04, 0x00, 0xFF, 0xC3, 0xA1 };
            var layout = new Layout { Content = new MemoryStream(stored, false) };
            Assert.Equal(stored, ((MemoryStream)layout.Content).ToArray());

            var sms = new Layout(LayoutTypes.SMS) { Content = new MemoryStream(Encoding.UTF8.GetBytes("Ol\u00e1 <<Doc.Number>>"), false) };
            Assert.Equal("Ol\u00e1 <<Doc.Number>>", sms.ToString());
        }
    }
}
