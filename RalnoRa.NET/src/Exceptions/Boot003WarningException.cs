using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// Boot003WarningException
    /// </summary>
    public class Boot003WarningException : Exception
    {
        /// <summary>
        /// Boot003WarningException
        /// </summary>
        public Boot003WarningException() : base("")
        {

        }
        /// <summary>
        /// Boot003WarningException
        /// </summary>
        public Boot003WarningException(string message) : base(message)
        {
        }

        /// <summary>
        /// Boot003WarningException
        /// </summary>
        public Boot003WarningException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
