using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace RalnoRa.CupponPrinting
{
    /// <summary>
    /// Driver of the receipt printers that speak ESC/POS (Epson TM series and the printers
    /// compatible with it). Script commands become ESC/GS sequences handed to PrintEscape; text
    /// goes out as it is.
    /// </summary>
    public class EscPosPrinter : IPrinter
    {
        private const byte ESC = 0x1B;
        private const byte GS = 0x1D;

        /// <summary>Latin-1 keeps every char 0-255 as the byte of the same value</summary>
        private static readonly Encoding _byteEncoding = Encoding.GetEncoding(28591);

        private readonly PrinterMake _make;
        private readonly PrinterFiscalName _fiscalName;
        private int _marginWidth;

        public EscPosPrinter(PrinterMake make, PrinterFiscalName fiscalName)
        {
            _make = make;
            _fiscalName = fiscalName;
        }

        public PrinterType Type { get { return PrinterType.D; } }

        public PrinterMake Make { get { return _make; } }

        public PrinterFiscalName FiscalName { get { return _fiscalName; } }

        public string StringToLPT(string text)
        {
            return text;
        }

        public byte[] BytesToLPT(byte[] escape)
        {
            return escape;
        }

        public string StringToCOM(string text)
        {
            return text;
        }

        public byte[] BytesToCOM(byte[] escape)
        {
            return escape;
        }

        private static int ToInt(string commandValue, int defaultValue)
        {
            int value;
            return int.TryParse((commandValue ?? string.Empty).Trim(), out value) ? value : defaultValue;
        }

        private static bool IsTrue(string commandValue)
        {
            return (commandValue ?? string.Empty).Trim().ToUpper() == "TRUE";
        }

        /// <summary>ADDY=n feeds n lines (ESC d n)</summary>
        public bool AddY(string commandValue, bool printToDb, Action<string> PrintText, Action<byte[]> PrintEscape)
        {
            int lines = ToInt(commandValue, -1);
            if (lines < 0)
            {
                return false;
            }
            PrintEscape(new byte[] { ESC, (byte)'d', (byte)Math.Min(lines, 255) });
            return true;
        }

        /// <summary>ADDX=n moves the print position n dots to the right (ESC \ nL nH)</summary>
        public bool AddX(string commandValue, bool printToDb, Action<string> PrintText, Action<byte[]> PrintEscape)
        {
            int dots = ToInt(commandValue, -1);
            if (dots < 0)
            {
                return false;
            }
            PrintEscape(new byte[] { ESC, (byte)'\\', (byte)(dots & 0xFF), (byte)((dots >> 8) & 0xFF) });
            return true;
        }

        /// <summary>ESC a n: LEFT 0, MIDDLE 1, RIGHT 2</summary>
        public void Align(string commandValue, Action<byte[]> PrintEscape)
        {
            byte alignment;
            switch ((commandValue ?? string.Empty).Trim().ToUpper())
            {
                case "MIDDLE":
                    alignment = 1;
                    break;
                case "RIGHT":
                    alignment = 2;
                    break;
                default:
                    alignment = 0;
                    break;
            }
            PrintEscape(new byte[] { ESC, (byte)'a', alignment });
        }

        /// <summary>MARW=n: printable width in dots, the widest an image is printed</summary>
        public void MARW(string commandValue)
        {
            _marginWidth = Math.Max(0, ToInt(commandValue, 0));
        }

        /// <summary>Font B when the name is B (or 1), font A otherwise (ESC M n)</summary>
        public void FontName(string commandValue, Action<byte[]> PrintEscape)
        {
            string name = (commandValue ?? string.Empty).Trim().ToUpper();
            PrintEscape(new byte[] { ESC, (byte)'M', (byte)(name == "B" || name == "1" ? 1 : 0) });
        }

        /// <summary>
        /// GS ! n from the point size of the layout: up to 13 normal, 14 to 19 double, 20 and up
        /// triple width and height.
        /// </summary>
        public void FontSize(string commandValue, Action<byte[]> PrintEscape)
        {
            int size = ToInt(commandValue, 0);
            byte magnification = size >= 20 ? (byte)0x22 : size >= 14 ? (byte)0x11 : (byte)0x00;
            PrintEscape(new byte[] { GS, (byte)'!', magnification });
        }

        public void FontBold(string commandValue, Action<byte[]> PrintEscape)
        {
            PrintEscape(new byte[] { ESC, (byte)'E', (byte)(IsTrue(commandValue) ? 1 : 0) });
        }

        public void FontUnderline(string commandValue, Action<byte[]> PrintEscape)
        {
            PrintEscape(new byte[] { ESC, (byte)'-', (byte)(IsTrue(commandValue) ? 1 : 0) });
        }

        /// <summary>Second colour (red on two-colour printers) for RED or 1 (ESC r n)</summary>
        public void FontColor(string commandValue, Action<byte[]> PrintEscape)
        {
            string color = (commandValue ?? string.Empty).Trim().ToUpper();
            PrintEscape(new byte[] { ESC, (byte)'r', (byte)(color == "RED" || color == "1" ? 1 : 0) });
        }

        /// <summary>Partial cut (GS V 1)</summary>
        public void PaperCut(Action<byte[]> PrintEscape)
        {
            PrintEscape(new byte[] { GS, (byte)'V', 1 });
        }

        public bool Print(string scriptValue, Action<string> Print)
        {
            Print(scriptValue);
            return true;
        }

        /// <summary>ESC @: back to the printer's power-on settings</summary>
        public void PrintReset(Action<string> PrintText, Action<byte[]> PrintEscape, bool printingConditionFlag, bool printingConditionIsTrue, bool printToDb)
        {
            if (printingConditionFlag && !printingConditionIsTrue)
            {
                return;
            }
            PrintEscape(new byte[] { ESC, (byte)'@' });
        }

        /// <summary>ESCAPE=words: the sequence written as words (see Function.MakeESCString)</summary>
        public void PrintEscape(Action<string> PrintText, Action<byte[]> PrintEscape, string commandValue, bool printingConditionFlag, bool printingConditionIsTrue, bool printToDb)
        {
            if (printingConditionFlag && !printingConditionIsTrue)
            {
                return;
            }
            PrintEscape(_byteEncoding.GetBytes(Function.MakeESCString(commandValue).ToString()));
        }

        /// <summary>
        /// Raster image (GS v 0): scaled to the given size when one is given and kept within the
        /// MARW width; a pixel darker than half brightness prints.
        /// </summary>
        public void PrintImage(Bitmap bitmap, int scaleWidth, int scaleHeight, Action<byte[]> Print)
        {
            int width = scaleWidth > 0 ? scaleWidth : bitmap.Width;
            int height = scaleHeight > 0 ? scaleHeight : bitmap.Height;
            if (_marginWidth > 0 && width > _marginWidth)
            {
                height = height * _marginWidth / width;
                width = _marginWidth;
            }
            if (width <= 0 || height <= 0)
            {
                return;
            }

            using (var image = new Bitmap(bitmap, new Size(width, height)))
            {
                int bytesPerRow = (width + 7) / 8;
                var command = new List<byte> { GS, (byte)'v', (byte)'0', 0,
                    (byte)(bytesPerRow & 0xFF), (byte)((bytesPerRow >> 8) & 0xFF),
                    (byte)(height & 0xFF), (byte)((height >> 8) & 0xFF) };
                for (int y = 0; y < height; y++)
                {
                    for (int xByte = 0; xByte < bytesPerRow; xByte++)
                    {
                        byte dots = 0;
                        for (int bit = 0; bit < 8; bit++)
                        {
                            int x = xByte * 8 + bit;
                            if (x < width && image.GetPixel(x, y).GetBrightness() <= 0.5)
                            {
                                dots |= (byte)(0x80 >> bit);
                            }
                        }
                        command.Add(dots);
                    }
                }
                Print(command.ToArray());
            }
        }

        /// <summary>
        /// EAN-13 for 12 or 13 digits, EAN-8 for 7 or 8, CODE39 for anything else; the text is
        /// printed under the bars. scaleWidth is the bar module (2-6 dots), scaleHeight the height
        /// in dots.
        /// </summary>
        public void PrintBarcode(string scriptValue, int scaleWidth, int scaleHeight, Action<byte[]> Print, Action<string> PrintText)
        {
            string code = VerifyPrintBarcode(scriptValue);
            if (code.Length == 0)
            {
                return;
            }
            var command = new List<byte>
            {
                GS, (byte)'h', (byte)Math.Max(1, Math.Min(255, scaleHeight > 0 ? scaleHeight : 80)),
                GS, (byte)'w', (byte)Math.Max(2, Math.Min(6, scaleWidth > 0 ? scaleWidth : 2)),
                GS, (byte)'H', 2
            };
            command.AddRange(BarcodeCommand(code));
            Print(command.ToArray());
        }

        private static byte[] BarcodeCommand(string code)
        {
            bool digits = code.All(char.IsDigit);
            byte system;
            if (digits && (code.Length == 12 || code.Length == 13))
            {
                system = 67;
            }
            else if (digits && (code.Length == 7 || code.Length == 8))
            {
                system = 68;
            }
            else
            {
                system = 69;
            }
            var command = new List<byte> { GS, (byte)'k', system, (byte)code.Length };
            command.AddRange(Encoding.ASCII.GetBytes(code));
            return command.ToArray();
        }

        public bool SupportQrCode()
        {
            return true;
        }

        /// <summary>
        /// GS ( k: model 2, module size from qrSize (dots, 1-16, 6 when not set), error level M,
        /// store the data, print it.
        /// </summary>
        public void PrintQrCode(string scriptValue, int qrSize, Action<byte[]> Print)
        {
            if (string.IsNullOrEmpty(scriptValue))
            {
                return;
            }
            byte moduleSize = (byte)(qrSize <= 0 ? 6 : Math.Min(16, qrSize));
            byte[] data = Encoding.UTF8.GetBytes(scriptValue);
            int storeLength = data.Length + 3;

            var command = new List<byte>();
            command.AddRange(new byte[] { GS, (byte)'(', (byte)'k', 4, 0, 49, 65, 50, 0 });
            command.AddRange(new byte[] { GS, (byte)'(', (byte)'k', 3, 0, 49, 67, moduleSize });
            command.AddRange(new byte[] { GS, (byte)'(', (byte)'k', 3, 0, 49, 69, 49 });
            command.AddRange(new byte[] { GS, (byte)'(', (byte)'k', (byte)(storeLength & 0xFF), (byte)((storeLength >> 8) & 0xFF), 49, 80, 48 });
            command.AddRange(data);
            command.AddRange(new byte[] { GS, (byte)'(', (byte)'k', 3, 0, 49, 81, 48 });
            Print(command.ToArray());
        }

        /// <summary>
        /// A barcode inside a table line: the command as characters, ready to go out with the line.
        /// </summary>
        public string GetBarcode(string[] tempFieldName, string fieldValue)
        {
            string code = VerifyPrintBarcode(fieldValue);
            return code.Length == 0 ? string.Empty : _byteEncoding.GetString(BarcodeCommand(code));
        }

        /// <summary>
        /// No command of its own: while printing to the queue the line is kept for the printer that
        /// reads the queue.
        /// </summary>
        public void ParseExtra(string commandName, string commandValue, string textLine, bool printToDb, bool printingConditionFlag, bool printingConditionIsTrue, Action<string> PrintText, Action<byte[]> PrintEscape, Action<string> PrintToDatabase, Action<string, CupponPrinter.SetOperationEnum> SetPrintingVar, ref string scriptFunction, ref string scriptValue)
        {
            if (printToDb)
            {
                PrintToDatabase("<<" + textLine + ">>");
            }
            scriptFunction = "IGNORE";
            scriptValue = string.Empty;
        }

        /// <summary>
        /// The code as the bars can carry it: line breaks and spaces around it go; a code that is not
        /// all digits keeps only the CODE39 characters, upper-cased.
        /// </summary>
        public string VerifyPrintBarcode(string text)
        {
            string code = (text ?? string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty).Trim();
            if (code.All(char.IsDigit))
            {
                return code;
            }
            const string code39 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
            return new string(code.ToUpper().Where(c => code39.IndexOf(c) >= 0).ToArray());
        }
    }
}
