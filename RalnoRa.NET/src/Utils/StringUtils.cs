using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Conversions of text (mostly values read from the database or a device) into numbers and
    /// flags, whatever the culture that wrote them.
    /// </summary>
    public static class StringUtils
    {
        private static int _lastUniqueId;

        /// <summary>
        /// Reads a decimal written with either '.' or ',' as the decimal separator. When both
        /// appear, the last one is the decimal separator and the other groups thousands
        /// ("1.234,5" and "1,234.5" both give 1234.5). Null, DBNull and blank text give 0; other
        /// text that is not a number throws FormatException.
        /// </summary>
        public static decimal StringToDecimal(this object value)
        {
            if (value == null || value is DBNull)
            {
                return 0m;
            }
            if (value is decimal)
            {
                return (decimal)value;
            }
            if (value is IConvertible && !(value is string))
            {
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }

            string text = value.ToString();
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0m;
            }

            decimal result;
            if (!TryGetDecimal(text, out result))
            {
                throw new FormatException("Invalid decimal value: " + text);
            }
            return result;
        }

        /// <summary>
        /// StringToDecimal called on text ("12,5".StringToDecimal()).
        /// </summary>
        public static decimal StringToDecimal(this string value)
        {
            return StringToDecimal((object)value);
        }

        /// <summary>
        /// Like StringToDecimal, but text that is not a number gives 0.
        /// </summary>
        public static decimal StringToDecimalIgnoreErrors(string value)
        {
            decimal result;
            return TryGetDecimal(value, out result) ? result : 0m;
        }

        public static bool TryGetDecimal(this string value, out decimal result)
        {
            return decimal.TryParse(Normalize(value), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out result);
        }

        public static bool TryGetDouble(string value, out double result)
        {
            return double.TryParse(Normalize(value), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Same separator rules as StringToDecimal; blank text gives 0.
        /// </summary>
        public static double StringToDouble(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0d;
            }

            double result;
            if (!TryGetDouble(value, out result))
            {
                throw new FormatException("Invalid double value: " + value);
            }
            return result;
        }

        /// <summary>
        /// "1", "-1", "true", "yes", "sim", "s" and "y" (any case) are true; anything else,
        /// including null, is false. Other numbers count as true when not zero.
        /// </summary>
        public static bool StringToBool(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            string text = value.Trim().ToLowerInvariant();
            switch (text)
            {
                case "true":
                case "yes":
                case "sim":
                case "s":
                case "y":
                    return true;
                case "false":
                case "no":
                case "nao":
                case "não":
                case "n":
                    return false;
            }

            decimal number;
            if (TryGetDecimal(text, out number))
            {
                return number != 0m;
            }
            return false;
        }

        /// <summary>
        /// Keeps only the digits 0-9, e.g. " 0.523kg\r" gives "0523". Null gives an empty string.
        /// </summary>
        public static string GetDigitsFromString(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return new string(value.Where(c => c >= '0' && c <= '9').ToArray());
        }

        /// <summary>
        /// Cuts the text to maxLength characters; shorter text and null pass unchanged.
        /// </summary>
        public static string ValidateStringLength(string value, int maxLength)
        {
            if (value == null || maxLength < 0 || value.Length <= maxLength)
            {
                return value;
            }
            return value.Substring(0, maxLength);
        }

        /// <summary>
        /// Removes accents and every character that is not a letter, a digit, '_' or '-', so the
        /// result can be used as a file or folder name ("Café Central" gives "CafeCentral", or
        /// "Cafe Central" when spaces are allowed).
        /// </summary>
        public static string GetClearString(string value, bool allowSpaces)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            foreach (char c in value.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
                {
                    continue;
                }
                if ((c < 128 && char.IsLetterOrDigit(c)) || c == '_' || c == '-' || (allowSpaces && c == ' '))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Writes the value with the given format (invariant culture) and keeps its digits as one
        /// integer, e.g. 2017.35m with "N3" gives 2017350.
        /// </summary>
        public static int DecimalToFullInteger(decimal value, string format)
        {
            string digits = GetDigitsFromString(value.ToString(format, CultureInfo.InvariantCulture));
            int result = string.IsNullOrEmpty(digits) ? 0 : int.Parse(digits, CultureInfo.InvariantCulture);
            return value < 0 ? -result : result;
        }

        /// <summary>
        /// A positive number not handed out before in this process. Time based ids grow with the
        /// clock (tenths of a second since the start of the year); the others only grow.
        /// </summary>
        public static int GetUniqueId(bool timeBased = true)
        {
            while (true)
            {
                int last = _lastUniqueId;
                int next = last + 1;
                if (timeBased)
                {
                    DateTime now = DateTime.Now;
                    int fromClock = (int)((now - new DateTime(now.Year, 1, 1)).Ticks / TimeSpan.TicksPerMillisecond / 100);
                    if (fromClock > next)
                    {
                        next = fromClock;
                    }
                }
                if (Interlocked.CompareExchange(ref _lastUniqueId, next, last) == last)
                {
                    return next;
                }
            }
        }

        private static string Normalize(string value)
        {
            if (value == null)
            {
                return null;
            }

            string text = value.Trim().Replace(" ", "").Replace("\u00A0", "");
            int lastDot = text.LastIndexOf('.');
            int lastComma = text.LastIndexOf(',');
            if (lastComma > lastDot)
            {
                // ',' is the decimal separator; '.' (if any) groups thousands.
                text = text.Replace(".", "").Replace(',', '.');
            }
            else if (lastDot > lastComma && lastComma >= 0)
            {
                text = text.Replace(",", "");
            }
            return text;
        }
    }
}
