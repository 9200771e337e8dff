using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// The card terminal receipt printed through the program's own script engine (TPAIngenicoPrinter
    /// -> CupponPrinter -> PosPrinterBase) on an ESC/POS printer whose port is a plain file standing
    /// for the printer device (a name holding /dev/lp is written as a device file); and the command
    /// file of the Italian Epson fiscal printer (ITPrinterEpson), written into its software's folder.
    /// The receipt's printers are this terminal's FCONTA rows of XConfigDocumentsPrinters in a database the start created.
    /// </summary>
    [Collection("IniFile")]
    public class PrintingTests : IClassFixture<StartedDatabase>, IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "printing_" + Guid.NewGuid().ToString("N"), "dev");
        readonly List<XConfigDocumentsPrintersBE> _previous = GlobalVars.GlobalListPrintersFCONTA;

        public PrintingTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            GlobalVars.GlobalListPrintersFCONTA = _previous;
            Directory.Delete(Path.GetDirectoryName(_dir), true);
        }

        [Fact]
        public void ReceiptGoesToThePrinterOfItsDocumentTypeOrElseToTheDefaultOne()
        {
            Assert.NotNull(GlobalVars.GlobalListPrintersFCONTA);    // the start loaded the (empty) printer lists
            string typed = Path.Combine(_dir, "lp1"), fallback = Path.Combine(_dir, "lp0");
            // terminal 2's printer of type 5 and this terminal's receipt (RECIBO) printer are not the card receipt's
            Db.CurrentDatabase.ExecuteCommand("insert into XConfigDocumentsPrinters (FunctionName, FunctionParameter, PrinterId, TerminalId, Report, DriverId, Port) values " +
                "('FCONTA', '', 1, 1, '', 2, @p_fallback), ('FCONTA', '5', 1, 2, '', 2, @p_other), ('FCONTA', '5', 1, 1, '', 2, @p_typed), ('RECIBO', '5', 1, 1, '', 2, @p_other);",
                Db.CurrentDatabase.CreateParameter("@p_fallback", fallback), Db.CurrentDatabase.CreateParameter("@p_typed", typed), Db.CurrentDatabase.CreateParameter("@p_other", Path.Combine(_dir, "lp2")));
            GlobalVars.LoadListPrinters();

            TPAIngenicoPrinter.PrintCuppon(0, "PAID 10,00 EUR", 5);
            string job = File.ReadAllText(typed, System.Text.Encoding.GetEncoding(28591));
            Assert.StartsWith("\x1b" + "E\x01", job);          // bold on
            Assert.Contains("PAID 10,00 EUR\n", job);
            Assert.EndsWith("\x1dV\x01", job);                 // one paper cut at the end
            Assert.Equal(1, job.Split(new[] { "\x1dV" }, StringSplitOptions.None).Length - 1);
            Assert.False(File.Exists(fallback));

            TPAIngenicoPrinter.PrintCuppon(0, "SECOND", 7);    // no printer of type 7
            Assert.Contains("SECOND", File.ReadAllText(fallback));
            Assert.DoesNotContain("SECOND", File.ReadAllText(typed));
            Assert.False(File.Exists(Path.Combine(_dir, "lp2")));
        }
    
        [Fact]
        public void AnOrderPrintedTwiceToTheQueueFilesKeepsBothPrintsInItsPrintersFile()
        {
            string layout = Path.Combine(_dir, "order.dok"), server = Constant.PathServerDatabase;
            File.WriteAllText(layout, "ORDER 7");
            Constant.PathServerDatabase = _dir + Path.DirectorySeparatorChar;
            GlobalVars.PrintQueueToFiles = true;
            try
            {
                for (int i = 0; i < 2; i++)
                    using (var printer = new RalnoRa.CupponPrinting.CupponPrinter(new XConfigDocumentsPrintersBE { DriverId = 2, PrinterId = 3, Port = Path.Combine(_dir, "lp3") }) { PrintToDb = true })
                        printer.PrintFromFile(layout, false, null, null);
            }
            finally
            {
                GlobalVars.PrintQueueToFiles = false;
                Constant.PathServerDatabase = server;
            }
            Assert.Equal(2, File.ReadAllLines(Assert.Single(Directory.GetFiles(_dir, "*.3"))).Count(l => l.Contains("ORDER 7")));
        }

        [Fact]
        public void AnImageTwoStripesTallReachesThePrinterStripeByStripe()
        {
            string layout = Path.Combine(_dir, "logo.dok"), port = Path.Combine(_dir, "lp4"), images = Constant.PathImage;
            File.WriteAllText(layout, "<<IMAGE=stripes.bmp>>");
            using (var bitmap = new System.Drawing.Bitmap(2, 48))    // a white stripe of 24 rows over a black one
            {
                for (int y = 0; y < 48; y++)
                    for (int x = 0; x < 2; x++)
                        bitmap.SetPixel(x, y, y < 24 ? System.Drawing.Color.White : System.Drawing.Color.Black);
                bitmap.Save(Path.Combine(_dir, "stripes.bmp"), System.Drawing.Imaging.ImageFormat.Bmp);
            }
            Constant.PathImage = _dir + Path.DirectorySeparatorChar;
            try
            {
                using (var printer = new RalnoRa.CupponPrinting.CupponPrinter(new XConfigDocumentsPrintersBE { DriverId = 2, PrinterId = 4, Port = port }))
                    printer.PrintFromFile(layout, false, null, null);
            }
            finally
            {
                Constant.PathImage = images;
            }
            // each stripe: ESC * 33 (24 dots a column, three bytes), width 2, then the columns and a line feed
            Assert.Equal("\x1b*!\x02\x00" + new string('\x00', 6) + "\n" + "\x1b*!\x02\x00" + new string('\xff', 6) + "\n",
                File.ReadAllText(port, System.Text.Encoding.GetEncoding(28591)));
        }

        [Fact]
        public void FiscalReceiptIsACommandFileInTheFolderThePrinterSoftwareReads()
        {
            var document = new DocumentHeaderBE { CreationUserId = 4, PaymentType = 2, PaymentModeEntity = new PaymentModeBE { Description = "Card" } };
            var lines = new List<DocumentBodyBE> { new DocumentBodyBE { CreationUserId = 4, ItemDescription = "Coffee", Quantity = 3, RetailPrice = 0.335m, TaxId = 1 } };

            new RalnoRa.CupponPrinting.ITPrinterEpson(_dir).PrintFiscalDocument(document, lines, 1m);

            string file = Assert.Single(Directory.GetFiles(_dir, "Sco*.txt"));
            Assert.Equal(new[] { "printerFiscalReceipt", "Printer|1", "beginFiscalreceipt|1", "printRecItem|4|Coffee|3|0,335|1|1",
                "printRecSubtotal|4|0", "printRecTotal|4|Card|1,01|1|1|1", "closeFiscalreceipt|1" }, File.ReadAllLines(file));
        }
    }

    /// <summary>
    /// The Epson non-fiscal slip of a sale saved through SalesDocumentManager, from its stored header and lines.
    /// </summary>
    [Collection("IniFile")]
    public class PrintingSlipTests : DocsSalesDatabase
    {
        [Fact]
        public void NonFiscalSlipPrintsEachStoredLineWithItsTotal()
        {
            var sale = NewSale(2);
            AddLines(sale, 3);
            Assert.True(sale.Save());
            var doc = sale.CurrentDocument;
            string dir = Path.Combine(Path.GetTempPath(), "slip_" + doc.Guid.ToString("N"));
            Directory.CreateDirectory(dir);
            new RalnoRa.CupponPrinting.ITPrinterEpson(dir).PrintNonFiscalDocument(new DocumentHeaderProvider(_db).Get(doc.Guid, null),
                new SalesDocumentProvider(_db).GetAllDocumentBodyOf(doc.Type, doc.Series, doc.Number, "DocumentsBodys"));
            string[] slip = File.ReadAllLines(Assert.Single(Directory.GetFiles(dir, "Sco*.txt")));
            Directory.Delete(dir, true);
            Assert.Contains("printNormal|1|1|2,000 X 12,30 = 24,60", slip);
            Assert.Contains("printNormal|1|1|3,000 X 12,30 = 36,90", slip);
            Assert.Contains("printNormal|1|1|Total 61,50", slip);
            Assert.Equal("endNonFiscal|1", slip[slip.Length - 1]);
        }
    }
}
