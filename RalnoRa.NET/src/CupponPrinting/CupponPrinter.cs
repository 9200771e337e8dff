/*
 * Prints a coupon script on a document printer by using the script engine of PosPrinterBase. The
 * constructor picks an IPrinter driver from the driver id. Print and PrintFromFile load the script
 * variables, clear the buffer, open the port, run the script and close the port again. Script
 * commands overridden here pass through ScriptCommandGoesToPrinter and then to the driver, which
 * adds escape bytes to the shared buffer through PrintToBuffer. On output, each buffer block is
 * either added to one job string for a device file, LPT port or TCP socket, or written at once to
 * the serial port, and both paths go through WriteInChunks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using RalnoRa.Entities;
using RalnoRa.PosDevices;
using RalnoRa.Utils;

namespace RalnoRa.CupponPrinting
{
    /// <summary>
    /// Variables of a coupon script: [$Value] is the text to print.
    /// </summary>
    public class MessageLine
    {
        /// <summary>
        /// Print turns this public readable property into the script variable named Value, and a
        /// null value becomes an empty string.
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// Prints a short script (card terminal receipt, message) straight on a document printer
    /// (serial, parallel, USB device file, or raw network "nc host port"). The script engine is
    /// the POS printer's; the printer driver (IPrinter) turns its commands into printer codes.
    /// </summary>
    public class CupponPrinter : PosPrinterBase
    {
        /// <summary>What a driver's own command does to a script variable ("NAME,value")</summary>
        public enum SetOperationEnum
        {
            /// <summary>
            /// Set reads its text as NAME,value and assigns everything after the first comma.
            /// </summary>
            Set,
            /// <summary>
            /// Remove trims [, $ and ] from the name's ends and drops every variable whose name
            /// matches, ignoring case.
            /// </summary>
            Remove
        }

        /// <summary>Latin-1 keeps every char 0-255 as the byte of the same value</summary>
        private static readonly Encoding _byteEncoding = Encoding.GetEncoding(28591);

        /// <summary>
        /// PrintBarcode in EscPosPrinter clamps the module to 2-6 dots, so this value is used as it
        /// is.
        /// </summary>
        private const int BarcodeModuleWidth = 2;
        /// <summary>
        /// Clamped to 1-255 dots by the driver, so 80 passes through unchanged.
        /// </summary>
        private const int BarcodeHeight = 80;

        /// <summary>
        /// Set once from the driver id and read-only after that; every script command, barcode, QR
        /// code and text conversion goes through it.
        /// </summary>
        private readonly IPrinter _printer;
        /// <summary>
        /// Kept only so it can be published as the PRINTERDRIVERID script variable.
        /// </summary>
        private readonly int _driverId;

        /// <summary>
        /// Both public constructors hand the driver id, port and printer id to the private one, and
        /// an unknown driver id throws NotSupportedException from CreateDriver.
        /// </summary>
        public CupponPrinter(DokPrinter printer)
            : this(printer.DriverId, printer.Port, printer.Id)
        {
        }

        public CupponPrinter(XConfigDocumentsPrintersBE printer)
            : this(printer.DriverId, printer.Port, printer.PrinterId)
        {
        }

        /// <summary>
        /// The base gets a print order that carries only the printer id.
        /// </summary>
        private CupponPrinter(int driverId, string port, int printerId)
            : base(new PrinterOrderBE { PrinterId = printerId })
        {
            _driverId = driverId;
            _printer = CreateDriver(driverId);
            // With _printToDb false, PrintCurrentBufferCondition and PrintFromFileCondition return
            // false and script commands reach the driver instead of being kept as queue lines.
            _printToDb = false;
            _printToPrinter = true;

            // Drivers 8, 9, 10, 12 and 13 carry a fiscal name, which is handed to the base as the
            // Brazilian printer name; for example, driver 8 gives EPSONFB.
            if (_printer.FiscalName != PrinterFiscalName.None)
            {
                IsFiscalPrinterBr = true;
                PrinterNameBr = _printer.FiscalName.ToString();
            }
            // A null port becomes empty, and PrintCurrentBufferToUsb rejects an empty port with
            // "No printer port" when it reaches the device-file case.
            PRINTER_PORT = port ?? string.Empty;
        }

        /// <summary>
        /// The driver for an entry of GlobalVars.KitchenPrintersDriversList. The OS printer (1),
        /// the Zebra label printer (11) and the Italian fiscal printer (14) are not direct ESC/POS
        /// printers and have no driver here.
        /// </summary>
        private static IPrinter CreateDriver(int driverId)
        {
            // Drivers 2-5 get the Epson make, which ReplaceSpecialChars passes on, while 6, 7, 15
            // and 16 get the default make. For example, driver 9 yields a default-make ESC/POS
            // driver with the fiscal name BEMATECHFB.
            switch (driverId)
            {
                case 2:
                case 3:
                case 4:
                case 5:
                    return new EscPosPrinter(PrinterMake.Epson, PrinterFiscalName.None);
                case 6:
                case 7:
                case 15:
                case 16:
                    return new EscPosPrinter(PrinterMake.Default, PrinterFiscalName.None);
                case 8:
                    return new EscPosPrinter(PrinterMake.Epson, PrinterFiscalName.EPSONFB);
                case 9:
                    return new EscPosPrinter(PrinterMake.Default, PrinterFiscalName.BEMATECHFB);
                case 10:
                    return new EscPosPrinter(PrinterMake.Default, PrinterFiscalName.DARUMAFB);
                case 12:
                    return new EscPosPrinter(PrinterMake.Default, PrinterFiscalName.SWEDAFB);
                case 13:
                    return new EscPosPrinter(PrinterMake.Default, PrinterFiscalName.ELGINFB);
                default:
                    // Any other id, including 1, 11 and 14, makes construction of the printer
                    // fail.
                    throw new NotSupportedException("No coupon printer driver for printer driver " + driverId);
            }
        }

        /// <summary>
        /// Prints the script with the public properties of variables as script variables
        /// ([$Name]), plus PRINTERTYPE and PRINTERDRIVERID. Errors are logged (see Print).
        /// </summary>
        public void Print(string script, object variables)
        {
            // These two variables are set on every call, so a script can branch on the driver type
            // (D for EscPosPrinter) or on the id.
            SetPrintingVar("PRINTERTYPE", _printer.Type.ToString());
            SetPrintingVar("PRINTERDRIVERID", _driverId.ToString());
            if (variables != null)
            {
                // Only public instance properties that can be read and take no index are used. For
                // example, new { Value = "Hi", Total = 3 } sets Value to Hi and Total to 3.
                foreach (PropertyInfo property in variables.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanRead && property.GetIndexParameters().Length == 0)
                    {
                        object value = property.GetValue(variables, null);
                        SetPrintingVar(property.Name, value == null ? string.Empty : value.ToString());
                    }
                }
            }

            // The buffer is cleared before opening so that blocks left from an earlier job do not
            // print again. A failure to open or print is logged rather than thrown, and the port
            // is closed in every case.
            try
            {
                _printingBuffer.Clear();
                Open();
                Print(script);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                ClosePort();
            }
        }

        /// <summary>
        /// An error while closing is logged, so it does not replace the outcome of the print and
        /// Dispose can still go on.
        /// </summary>
        private void ClosePort()
        {
            try
            {
                if (_port != null && _port.IsOpen)
                {
                    _port.Close();
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// After Dispose the port is null, so a later WriteSerial calls Open again.
        /// </summary>
        public override void Dispose()
        {
            ClosePort();
            if (_port != null)
            {
                _port.Dispose();
                _port = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Unlike Print, this lets exceptions reach the caller, though the port is still closed.
        /// The pre-replace variables are set first, and PRINTERTYPE and PRINTERDRIVERID are set
        /// after them.
        /// </summary>
        public override void PrintFromFile(string fileName, bool requiresValidation, XConfigDocumentsSeriesBE xconfigDocumentSerie, DocumentHeaderBE document, Dictionary<string, string> preReplaceVariables = null)
        {
            if (preReplaceVariables != null)
            {
                foreach (var keyValue in preReplaceVariables)
                {
                    SetPrintingVar(keyValue.Key, keyValue.Value);
                }
            }
            SetPrintingVar("PRINTERTYPE", _printer.Type.ToString());
            SetPrintingVar("PRINTERDRIVERID", _driverId.ToString());
            try
            {
                _printingBuffer.Clear();
                Open();
                PrintFromFile(fileName, requiresValidation, xconfigDocumentSerie, document, 44324);
            }
            finally
            {
                ClosePort();
            }
        }

        #region Output

        /// <summary>Only a job printed to the queue goes to the database</summary>
        protected override bool PrintCurrentBufferCondition()
        {
            return _printToDb;
        }

        protected override bool PrintFromFileCondition()
        {
            // The queue file is used only when printing to the queue and the global setting asks
            // for files; PrintToDatabase checks this.
            return _printToDb && GlobalVars.PrintQueueToFiles;
        }

        protected override string ReplaceSpecialChars(string line)
        {
            // The Epson make (drivers 2-5 and 8) selects the Epson handling of special characters
            // in the base.
            return ReplaceSpecialChars(line, _printer.Make == PrinterMake.Epson);
        }

        protected override void PrintEscape(byte[] escapeCode)
        {
            // Escape bytes go into the same buffer as the text, so their order relative to the
            // text is kept when the buffer goes out.
            PrintToBuffer(escapeCode);
        }

        /// <summary>
        /// Device files, raw network and parallel ports get the whole job at once; a serial port
        /// gets each block as it comes.
        /// </summary>
        private bool CollectsWholeJob
        {
            // A USB or device file, an LPT port, or the Mac check makes the job collect; otherwise
            // each block is written to the serial port as soon as it is reached.
            get { return _portIsUsb || _portIsLPT || PlatformIsMac(); }
        }

        protected override void PrintCurrentBufferTypeText(ref string whatToPrintUsb, int i)
        {
            // Each text block becomes one line with a trailing \n. When collecting, the driver's
            // LPT form is appended to the job string; otherwise the COM form is encoded byte for
            // byte and written to the port.
            string text = _printingBuffer[i].BufferString + "\n";
            if (CollectsWholeJob)
            {
                whatToPrintUsb = whatToPrintUsb + _printer.StringToLPT(text);
            }
            else
            {
                WriteSerial(_byteEncoding.GetBytes(_printer.StringToCOM(text)));
            }
        }

        protected override void PrintCurrentBufferTypeEscape(ref string whatToPrintUsb, int i)
        {
            // A block with no bytes writes nothing instead of failing. Bytes are collected as
            // Latin-1 chars so that PrintCurrentBufferToUsb turns them back into the same bytes;
            // for example, 0x1B stays 0x1B.
            byte[] bytes = _printingBuffer[i].BufferBytes ?? new byte[0];
            if (CollectsWholeJob)
            {
                whatToPrintUsb = whatToPrintUsb + _byteEncoding.GetString(_printer.BytesToLPT(bytes));
            }
            else
            {
                WriteSerial(_printer.BytesToCOM(bytes));
            }
        }

        private void WriteSerial(byte[] data)
        {
            // ClosePort or Dispose may have closed or dropped the port, so it is reopened before
            // writing.
            if (_port == null || !_port.IsOpen)
            {
                Open();
            }
            WriteInChunks(data, (buffer, offset, count) => _port.Write(buffer, offset, count));
        }

        /// <summary>
        /// "nc host port" or "ip host port": a raw TCP connection; LPT: the parallel port; any other
        /// name: the device file.
        /// </summary>
        protected override void PrintCurrentBufferToUsb(string whatToPrintUsb)
        {
            // Latin-1 turns each char back into exactly one byte, which undoes the conversion of
            // the escape blocks.
            byte[] data = _byteEncoding.GetBytes(whatToPrintUsb);
            string port = _PRINTER_PORT ?? string.Empty;

            // The LPT check comes first, whatever the port string says, and a failed write throws
            // so the caller sees it.
            if (_portIsLPT)
            {
                if (!RawPrinterHelper.WriteLpt(data))
                {
                    throw new IOException("Cannot write to " + port);
                }
                return;
            }

            if (port.StartsWith("nc ", StringComparison.OrdinalIgnoreCase) || port.StartsWith("ip ", StringComparison.OrdinalIgnoreCase))
            {
                // "ip printer1:9101" splits into printer1 and 9101, while "nc printer1" alone uses
                // port 9100. A port part that is not a number makes int.Parse throw.
                string[] address = port.Substring(3).Trim().Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
                int tcpPort = address.Length > 1 ? int.Parse(address[1]) : 9100;
                // The connection is opened for this one job and closed after the write.
                using (var client = new TcpClient(address[0], tcpPort))
                using (var stream = client.GetStream())
                {
                    WriteInChunks(data, stream.Write);
                }
                return;
            }

            // Any other name is treated as a file path, such as a USB device file, and an empty
            // name cannot be opened.
            if (port.Length == 0)
            {
                throw new IOException("No printer port");
            }
            // Append never truncates the file, and shared read/write lets other handles keep it
            // open at the same time.
            using (var stream = new FileStream(port, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
                WriteInChunks(data, stream.Write);
            }
        }

        /// <summary>
        /// With a buffer size set on the port ("port#size,delay"), the data goes in pieces of that
        /// size with the delay (ms) between them, for printers with a small input buffer.
        /// </summary>
        private void WriteInChunks(byte[] data, Action<byte[], int, int> write)
        {
            // With no size set, or a size of zero, the whole job goes out in one write.
            if (_bufferSize <= 0)
            {
                write(data, 0, data.Length);
                return;
            }
            // With size 100, delay 50 and 250 bytes, it writes bytes 0-99, waits, writes 100-199,
            // waits, then writes 200-249. There is no wait after the last piece, since 200 + 100
            // is not below 250.
            for (int offset = 0; offset < data.Length; offset += _bufferSize)
            {
                write(data, offset, Math.Min(_bufferSize, data.Length - offset));
                if (_bufferDelay > 0 && offset + _bufferSize < data.Length)
                {
                    Thread.Sleep(_bufferDelay);
                }
            }
        }

        /// <summary>
        /// Printing to the queue: into the queue file when one is open, else into the buffer that
        /// PrintCurrentBuffer stores in the printer queue.
        /// </summary>
        protected override void PrintToDatabase(string lineToPrint)
        {
            // Line breaks are stripped so that each call becomes exactly one line of the queue
            // file.
            if (_printQueueFile != null && PrintFromFileCondition())
            {
                _printQueueFile.WriteLine(lineToPrint.Replace("\r", string.Empty).Replace("\n", string.Empty));
            }
            else
            {
                PrintToBuffer(lineToPrint);
            }
        }

        protected override bool ExtractDataFromDataTableBarcode(string tempString, StringBuilder finalString)
        {
            // A table field such as barcode:12345678 matches regardless of case. The text after
            // the 8-character prefix is the code, which here gives an EAN-8 command, and returning
            // true marks the field as handled.
            if (tempString.ToUpper().StartsWith("BARCODE:"))
            {
                finalString.Append(_printer.GetBarcode(tempString.Split(':'), tempString.Substring(8)));
                return true;
            }
            return false;
        }

        #endregion

        #region Script commands through the driver

        /// <summary>
        /// False when the command must not reach the printer now: kept as a line while printing
        /// to the queue, or inside an IF branch that does not hold.
        /// </summary>
        private bool ScriptCommandGoesToPrinter(out string scriptFunction, out string scriptValue, string textLine)
        {
            // When printing to the queue, the command line is handled as a default line and kept,
            // and the driver is not called.
            if (_printToDb)
            {
                PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
                return false;
            }
            // PrintScriptCmdIgnore fills the outputs itself when the command falls in an IF branch
            // that does not hold.
            if (PrintScriptCmdIgnore(out scriptFunction, out scriptValue))
            {
                return false;
            }
            // The command is used up here, so the engine gets IGNORE and does nothing more with
            // the line.
            scriptFunction = "IGNORE";
            scriptValue = string.Empty;
            return true;
        }

        protected override void PrintScriptCmdAddX(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (ScriptCommandGoesToPrinter(out scriptFunction, out scriptValue, textLine))
            {
                // PrintToBuffer is passed for both the text action and the escape action, and
                // overload resolution picks the string and byte[] versions. A value that is not a
                // number, or is negative, makes EscPosPrinter send nothing.
                _printer.AddX(commandValue, _printToDb, PrintToBuffer, PrintToBuffer);
            }
        }

        protected override void PrintScriptCmdAddY(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (ScriptCommandGoesToPrinter(out scriptFunction, out scriptValue, textLine))
            {
                _printer.AddY(commandValue, _printToDb, PrintToBuffer, PrintToBuffer);
            }
        }

        protected override void PrintScriptCmdAlign(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (ScriptCommandGoesToPrinter(out scriptFunction, out scriptValue, textLine))
            {
                // MIDDLE and RIGHT select centre and right alignment, and anything else falls back
                // to left.
                _printer.Align(commandValue, PrintToBuffer);
            }
        }

        protected override void PrintScriptCmdMarW(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (ScriptCommandGoesToPrinter(out scriptFunction, out scriptValue, textLine))
            {
                // The width is only stored in the driver to limit later images; no bytes are sent.
                _printer.MARW(commandValue);
            }
        }

        protected override void PrintScriptCmdFontName(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (ScriptCommandGoesToPrinter(out scriptFunction, out scriptValue, textLine))
            {
                _printer.FontName(commandValue, PrintToBuffer);
            }
        }

        protected override void PrintScriptCmdFontSize(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (ScriptCommandGoesToPrinter(out scriptFunction, out scriptValue, textLine))
            {
                // EscPosPrinter maps size 12 to normal, 16 to double and 24 to triple width and
                // height.
                _printer.FontSize(commandValue, PrintToBuffer);
            }
        }

        protected override void PrintScriptCmdFontBold(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (ScriptCommandGoesToPrinter(out scriptFunction, out scriptValue, textLine))
            {
                // TRUE in any case turns bold on, and any other value turns it off.
                _printer.FontBold(commandValue, PrintToBuffer);
            }
        }

        protected override void PrintScriptCmdFontUnderline(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (ScriptCommandGoesToPrinter(out scriptFunction, out scriptValue, textLine))
            {
                _printer.FontUnderline(commandValue, PrintToBuffer);
            }
        }

        protected override void PrintScriptCmdFontColor(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (ScriptCommandGoesToPrinter(out scriptFunction, out scriptValue, textLine))
            {
                _printer.FontColor(commandValue, PrintToBuffer);
            }
        }

        protected override void PrintScriptCmdPaperCut(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            if (ScriptCommandGoesToPrinter(out scriptFunction, out scriptValue, textLine))
            {
                _printer.PaperCut(PrintToBuffer);
            }
        }

        protected override void PrintScriptCmdPrintReset(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            // Unlike the other commands, the line is always handled as a default line first. The
            // driver then uses the condition flags itself to skip the reset inside a false IF
            // branch.
            PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
            if (!_printToDb)
            {
                _printer.PrintReset(PrintToBuffer, PrintToBuffer, _printingConditionFlag, _printingConditionIsTrue, _printToDb);
            }
        }

        protected override void PrintScriptCmdEscape(out string scriptFunction, out string scriptValue, string commandValue, string textLine)
        {
            PrintScriptCmdDefault(out scriptFunction, out scriptValue, textLine);
            if (!_printToDb)
            {
                // The escape words become raw bytes only outside a false IF branch, which the
                // driver decides from the flags.
                _printer.PrintEscape(PrintToBuffer, PrintToBuffer, commandValue, _printingConditionFlag, _printingConditionIsTrue, _printToDb);
            }
        }

        protected override void PrintScriptCmdExtra(out string scriptFunction, out string scriptValue, string commandName, string commandValue, string textLine)
        {
            // The outputs start as IGNORE and the driver may change them through ref.
            // EscPosPrinter keeps the line as <<line>> when printing to the queue and sends
            // nothing otherwise.
            scriptFunction = "IGNORE";
            scriptValue = string.Empty;
            _printer.ParseExtra(commandName, commandValue, textLine, _printToDb, _printingConditionFlag, _printingConditionIsTrue,
                PrintToBuffer, PrintToBuffer, PrintToDatabase, SetPrintingVarOperation, ref scriptFunction, ref scriptValue);
        }

        /// <summary>Set: "NAME,value" (NAME may be written [$NAME]); Remove: "NAME"</summary>
        private void SetPrintingVarOperation(string variable, SetOperationEnum operation)
        {
            if (operation == SetOperationEnum.Remove)
            {
                // For example, " [$Total] " becomes TOTAL, and every variable named total, in any
                // case, is removed.
                string name = variable.Trim().Trim('[', '$', ']').Trim().ToUpper();
                _printingVars.RemoveAll(v => v.VarName != null && v.VarName.Trim().ToUpper() == name);
                return;
            }
            int commaPosition = variable.IndexOf(',');
            // Without a comma, or with a comma first and so no name, nothing is set. Only the
            // first comma splits, so "TOTAL,12,50" sets TOTAL to "12,50".
            if (commaPosition > 0)
            {
                SetPrintingVar(variable.Substring(0, commaPosition), variable.Substring(commaPosition + 1));
            }
        }

        protected override void PrintPageCmdBarcode(object extraParameter, ref string scriptValue)
        {
            // A value containing [$, such as [$Code], is first resolved through the script
            // variables. Printing to the queue, or a blank code, prints nothing.
            string code = scriptValue.Contains("[$") ? GetPrintingVarsValue(scriptValue) : scriptValue;
            if (_printToDb || code.Trim().Length == 0)
            {
                return;
            }
            _printer.PrintBarcode(code, BarcodeModuleWidth, BarcodeHeight, PrintToBuffer, PrintToBuffer);
        }

        protected override void PrintPageCmdQRCode(object extraParameter, ref string scriptValue)
        {
            // No QR code is printed when printing to the queue, when the value is empty, or when
            // the driver cannot print one. _qrSize goes through as the module size, and
            // EscPosPrinter uses 6 for 0 or less.
            if (_printToDb || string.IsNullOrEmpty(scriptValue) || !_printer.SupportQrCode())
            {
                return;
            }
            _printer.PrintQrCode(scriptValue, _qrSize, PrintToBuffer);
        }

        #endregion
    }
}
