using System;
using System.Globalization;
using System.Text;
using System.Threading;

namespace RalnoRa.CupponPrinting
{
    /// <summary>
    /// Helpers of the printing code: escape sequences written as text, layout translation and
    /// unique file names for printer command files.
    /// </summary>
    public static class Function
    {
        private static int _uniqueCounter;

        /// <summary>
        /// Builds the characters of an escape sequence written as space separated words: control
        /// names (ESC, GS, FS, LF, CR, ...), numbers (decimal, or hex as 0x1B) for one byte each,
        /// and any other word as its own text. "ESC ! 8" gives 0x1B 0x21 0x08.
        /// </summary>
        public static StringBuilder MakeESCString(string escapeText)
        {
            var result = new StringBuilder();
            if (string.IsNullOrEmpty(escapeText))
            {
                return result;
            }

            foreach (string word in escapeText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int code = ControlCode(word.ToUpperInvariant());
                if (code >= 0)
                {
                    result.Append((char)code);
                }
                else if (word.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(word.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                {
                    result.Append((char)code);
                }
                else if (word.Length > 1 && int.TryParse(word, NumberStyles.None, CultureInfo.InvariantCulture, out code) && code < 256)
                {
                    result.Append((char)code);
                }
                else if (word.Length == 1 && char.IsDigit(word[0]))
                {
                    result.Append((char)(word[0] - '0'));
                }
                else
                {
                    result.Append(word);
                }
            }
            return result;
        }

        private static int ControlCode(string word)
        {
            switch (word)
            {
                case "NUL": return 0x00;
                case "SOH": return 0x01;
                case "STX": return 0x02;
                case "ETX": return 0x03;
                case "EOT": return 0x04;
                case "ENQ": return 0x05;
                case "ACK": return 0x06;
                case "BEL": return 0x07;
                case "BS": return 0x08;
                case "HT": return 0x09;
                case "LF": return 0x0A;
                case "VT": return 0x0B;
                case "FF": return 0x0C;
                case "CR": return 0x0D;
                case "SO": return 0x0E;
                case "SI": return 0x0F;
                case "DLE": return 0x10;
                case "DC1": return 0x11;
                case "DC2": return 0x12;
                case "DC3": return 0x13;
                case "DC4": return 0x14;
                case "NAK": return 0x15;
                case "SYN": return 0x16;
                case "ETB": return 0x17;
                case "CAN": return 0x18;
                case "EM": return 0x19;
                case "SUB": return 0x1A;
                case "ESC": return 0x1B;
                case "FS": return 0x1C;
                case "GS": return 0x1D;
                case "RS": return 0x1E;
                case "US": return 0x1F;
                case "SP": return 0x20;
                case "DEL": return 0x7F;
                default: return -1;
            }
        }

        /// <summary>Translates a layout the way every printer does (PrinterFixedBO)</summary>
        public static string TranslateDOK(string dokText)
        {
            return RalnoRa.Business.PrinterFixedBO.GetInstance().TranslateDOK(dokText);
        }

        /// <summary>
        /// prefix + date and time to the millisecond + a process-wide counter, so two calls never
        /// give the same name.
        /// </summary>
        public static string GetUniqueName(string prefix)
        {
            int counter = Interlocked.Increment(ref _uniqueCounter);
            return prefix + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + counter.ToString("0000", CultureInfo.InvariantCulture);
        }
    }
}
