/*
 * Exception type whose message can be given directly or built from a composite format string, with
 * an optional wrapped inner exception.
 */
using System;

namespace RalnoRa.Data
{
    public class LicenseMismatchException : Exception
    {
        public LicenseMismatchException() { }

        public LicenseMismatchException(string message) : base(message) { }

        /// <summary>
        /// string.Format runs before the base constructor, so a malformed format or too few args
        /// throws FormatException instead of creating this exception.
        /// </summary>
        public LicenseMismatchException(string format, params object[] args) : base(string.Format(format, args)) { }

        public LicenseMismatchException(string message, Exception innerException) : base(message, innerException) { }

        public LicenseMismatchException(string format, Exception innerException, params object[] args) : base(string.Format(format, args), innerException)
        { }
    }
}
