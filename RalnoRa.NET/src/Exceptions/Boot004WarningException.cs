using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// Boot004WarningException
    /// </summary>
    public class Boot004WarningException : Exception
    {
        /// <summary>
        /// Boot004WarningException
        /// </summary>
        public Boot004WarningException() : base("")
        {

        }
        /// <summary>
        /// Boot004WarningException
        /// </summary>
        public Boot004WarningException(string message) : base(message)
        {
        }

        /// <summary>
        /// Boot004WarningException
        /// </summary>
        public Boot004WarningException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
