/*
 * Turns print-script commands into text for a mobile printer instead of drawing on the page. Each
 * print command becomes a newline-prefixed line. Each barcode, image or QR code command is read as
 * an image file name, and the file's bytes are embedded as base64 between image tags. The
 * PrintPageEventArgs are ignored; all output goes to the buffer inherited from OSPrinterMobile.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using Newtonsoft.Json.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.MobilePrinter
{
    public class UnformattedOSPrinterMobile : OSPrinterMobile
    {
        public UnformattedOSPrinterMobile(PrinterOrderBE printerOrder, string printerPortName)
            : base(printerOrder, printerPortName)
        {

        }

        protected override void PrintPageCommandPrint(PrintPageEventArgs ev, ref string scriptValue)
        {
            // When the inherited condition flag is set and its condition is not true, the line is
            // dropped.
            if (_printingConditionFlag && !_printingConditionIsTrue)
            {
                return;
            }
            // Removing embedded newlines makes each command yield exactly one line. An empty
            // result still appends a newline, so blank lines survive.
            var value = scriptValue.Replace("\n", string.Empty);
            if (string.IsNullOrEmpty(value))
            {
                _mobilePrintJobBuffer.Append("\n");
                return;
            }
            _mobilePrintJobBuffer.Append("\n" + value);
        }
        protected override void PrintPageCommandBarcode(PrintPageEventArgs ev, string scriptValue)
        {
            AddImageToPrinterJobBuffer(RemoveEscapeSequence(scriptValue));
        }

        protected override void PrintPageCommandImage(PrintPageEventArgs ev, ref string scriptValue)
        {
            AddImageToPrinterJobBuffer(RemoveEscapeSequence(scriptValue));
        }

        protected override void PrintPageCommandQRCode(PrintPageEventArgs ev, ref string scriptValue)
        {
            AddImageToPrinterJobBuffer(RemoveEscapeSequence(scriptValue));
        }

        private void AddImageToPrinterJobBuffer(string imageFileName)
        {
            // Reads the whole file from Constant.PathImage. If the file is missing, the read
            // throws and nothing is appended.
            var imageBase64String = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Constant.PathImage, imageFileName)));
            _mobilePrintJobBuffer.Append("\n<image>" + imageBase64String + "</image>");
        }

        private string RemoveEscapeSequence(string value)
        {
            // Stripping CR and LF leaves a bare file name to combine with the image path.
            return value.Replace("\n", string.Empty).Replace("\r", string.Empty);
        }
    }
}
