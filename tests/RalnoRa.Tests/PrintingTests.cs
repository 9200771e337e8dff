using System;
using System.Collections.Generic;
using System.IO;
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
    /// </summary>
    [Collection("IniFile")]
    public class PrintingTests : IDisposable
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

        XConfigDocumentsPrintersBE Printer(string documentType, string device)
        {
            return new XConfigDocumentsPrintersBE { FunctionParameter = documentType, DriverId = 2, Port = Path.Combine(_dir, device) };
        }

        [Fact]
        public void ReceiptGoesToThePrinterOfItsDocumentTypeOrElseToTheDefaultOne()
        {
            var typed = Printer("5", "lp1");
            var fallback = Printer("", "lp0");
            GlobalVars.GlobalListPrintersFCONTA = new List<XConfigDocumentsPrintersBE> { fallback, typed };

            TPAIngenicoPrinter.PrintCuppon(0, "PAID 10,00 EUR", 5);
            string job = File.ReadAllText(typed.Port, System.Text.Encoding.GetEncoding(28591));
            Assert.StartsWith("\x1b" + "E\x01", job);          // bold on
            Assert.Contains("PAID 10,00 EUR\n", job);
            Assert.EndsWith("\x1dV\x01", job);                 // one paper cut at the end
            Assert.Equal(1, job.Split(new[] { "\x1dV" }, StringSplitOptions.None).Length - 1);
            Assert.False(File.Exists(fallback.Port));

            TPAIngenicoPrinter.PrintCuppon(0, "SECOND", 7);    // no printer of type 7
            Assert.Contains("SECOND", File.ReadAllText(fallback.Port));
            Assert.DoesNotContain("SECOND", File.ReadAllText(typed.Port));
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
}
