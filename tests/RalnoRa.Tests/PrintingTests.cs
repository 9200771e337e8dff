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
    /// for the printer device (a name holding /dev/lp is written as a device file).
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
    }
}
