/*
 * Turns a print script into tagged text for a mobile device instead of drawing a page. Print
 * creates a new buffer and calls PrintPage with null arguments. The overridden command hooks add
 * alignment tags, font, bold, barcode and QR markup to that buffer. The finished buffer is then
 * passed to MobilePrinterMessenger.OnCreate together with MobileDeviceData, which should be set
 * through SetMobileDeviceData or the setter before Print.
 */
using System;
using System.Drawing.Printing;
using System.Text;
using RalnoRa.DataSync;
using RalnoRa.Entities;
using RalnoRa.Entities.DeviceAuth;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.MobilePrinter
{
    public class OSPrinterMobile : OSPrinterBase
    {
        /// <summary>
        /// Replaced on every Print call, and null before the first one, so the hooks rely on Print
        /// having created it.
        /// </summary>
        protected StringBuilder _mobilePrintJobBuffer;

        /// <summary>
        /// Can be written from outside but read only by this class, which sends it along with each
        /// print job.
        /// </summary>
        public MobileDevicePrintJobDeviceData MobileDeviceData
        {
            private get;
            set;

        }

        public OSPrinterMobile(PrinterOrderBE printerOrder, string printerPortName) : base(printerOrder, printerPortName)
        {
            _qrSize = 50;
        }

        /// <summary>
        /// Matches "RIGHT" and "LEFT" exactly, with case mattering. Any other value, including
        /// null, gives the center tag.
        /// </summary>
        private string GetTagAlignment()
        {
            switch (_printingAlign)
            {
                case "RIGHT":
                    return "[R]";

                case "LEFT":
                    return "[L]";

                default:
                    return "[C]";  // Center it is the default.
            }

        }

        /// <summary>
        /// Values that are null, empty or only whitespace once line breaks are removed add nothing
        /// to the buffer.
        /// </summary>
        private void MobilePrinterPrintBarcode(string newScriptValue)
        {
            if (newScriptValue == null)
            {
                return;
            }


            newScriptValue = newScriptValue.Replace("\r", string.Empty).Replace("\n", string.Empty);
            if (newScriptValue.Trim() == string.Empty)
            {
                return;
            }

            _mobilePrintJobBuffer.AppendLine();

            _mobilePrintJobBuffer.Append(GetTagAlignment());

            // Seven characters always give "ean8", and twelve always give "ean13". Eight or
            // thirteen characters give those types only when BarcodeGenerator.Verify accepts them.
            // Every other length, such as ten characters, stays "39".
            string format = "39";
            switch (newScriptValue.Length)
            {
                case 7:
                    format = "ean8";
                    break;
                case 8:
                    if (BarcodeGenerator.Verify(BarCodeFormat.EAN_8, newScriptValue))
                    {
                        format = "ean8";
                    }
                    break;

                case 12:
                    format = "ean13";
                    break;
                case 13:
                    if (BarcodeGenerator.Verify(BarCodeFormat.EAN_13, newScriptValue))
                    {
                        format = "ean13";
                    }
                    break;
            }
            _mobilePrintJobBuffer.AppendLine("<barcode type='" + format + "'>" + newScriptValue + "</barcode>");
            return;
        }

        public override void Print(string text)
        {
            _printingText = text;
            _mobilePrintJobBuffer = new StringBuilder();
            // The hooks in this class never use the event arguments, so passing null does no harm
            // here.
            PrintPage(null,null);
            MobilePrinterMessenger.OnCreate(_mobilePrintJobBuffer, MobileDeviceData); 
        }

      protected override void PrintFromFileInjectionPoint()
      {
        PrintToDb = false;
        PrintToPrinter = true;
      }

      protected override void PrintPageCommandBarcode(PrintPageEventArgs ev, string scriptValue)
        {
            MobilePrinterPrintBarcode(scriptValue);
        }

        /// <summary>
        /// Images only have their line breaks removed and add nothing to the buffer, so they are
        /// left out of the mobile output.
        /// </summary>
        protected override void PrintPageCommandImage(PrintPageEventArgs ev, ref string scriptValue)
        {
            scriptValue = scriptValue.Replace("\r", string.Empty).Replace("\n", string.Empty);
            return;
        }
        protected override void PrintPageCommandPrint(PrintPageEventArgs ev, ref string scriptValue)//Get the value to print
        {
            // When conditional printing is active and its condition is false, the line is skipped.
            if (_printingConditionFlag && !(_printingConditionIsTrue))
            {
                return;
            }

            scriptValue = scriptValue.Replace("\r", string.Empty).Replace("\n", string.Empty);


            if (!string.IsNullOrEmpty(scriptValue))
            {
                // A font size of 12 or more adds the big-font tag, and a bold font adds the bold
                // tag.
                var bigTextStart = _printingFontSize >= 12 ? "<font size='big'>" : string.Empty;
                var bigTextEnd = bigTextStart.Length > 0 ? "</font>" : string.Empty;
                var boldTextStart = _printingFont.Bold ? "<b>" : string.Empty;
                var boldTextEnd = boldTextStart.Length > 0 ? "</b>" : string.Empty;

                //final output is like << <font size="big"><b>SampleText</b></font> >>
                _mobilePrintJobBuffer.Append("\n" + GetTagAlignment() + bigTextStart + boldTextStart +
                                                    scriptValue +
                                                    boldTextEnd + bigTextEnd);
            }
            else
            {
                // An empty value still adds a newline, so blank lines in the script are kept.
                _mobilePrintJobBuffer.Append("\n");
            }

        }
        protected override void PrintPageCommandQRCode(PrintPageEventArgs ev, ref string scriptValue)
        {
            scriptValue = scriptValue.Replace("\r", string.Empty).Replace("\n", string.Empty);
            // A QR size of zero or less falls back to 50.
            _mobilePrintJobBuffer.AppendLine(string.Format("\n{0}<qrcode size='{1}'>{2}</qrcode>", GetTagAlignment(), _qrSize <= 0 ? 50 : _qrSize, scriptValue));
        }

        public override void SetMobileDeviceData(object value)
        {
            // The value must be a MobileDevicePrintJobDeviceData; any other type makes the cast
            // throw.
            MobileDeviceData = (MobileDevicePrintJobDeviceData)value;
        }
    }
}
