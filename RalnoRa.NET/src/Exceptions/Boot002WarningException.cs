using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// Boot002WarningException
    /// </summary>
    public class Boot002WarningException : Exception
    {
        /// <summary>
        /// Boot002WarningException
        /// </summary>
        public Boot002WarningException()
        {
        }
         

        /// <summary>
        /// Boot002WarningException
        /// </summary>
        public Boot002WarningException(string message) : base(message)
        {
        }

        /// <summary>
        /// Boot002WarningException
        /// </summary>
        public Boot002WarningException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
