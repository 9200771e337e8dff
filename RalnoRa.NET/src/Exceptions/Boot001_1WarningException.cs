using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// Boot0011WarningException
    /// </summary>
    public class Boot001_1WarningException : Exception
    {
        /// <summary>
        /// Boot0011WarningException
        /// </summary>
        public Boot001_1WarningException() : base("")
        {
                                
        }
        /// <summary>
        /// Boot0011WarningException
        /// </summary>
        public Boot001_1WarningException(string message) : base(message)
        {
        }

        /// <summary>
        /// Boot0011WarningException
        /// </summary>
        public Boot001_1WarningException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
