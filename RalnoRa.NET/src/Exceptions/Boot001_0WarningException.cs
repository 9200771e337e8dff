using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// Boot0010WarningException
    /// </summary>
    public class Boot001_0WarningException : Exception
    {
        /// <summary>
        /// Boot0010WarningException
        /// </summary>
        public Boot001_0WarningException() : base("")
        {
                    
        }
        /// <summary>
        /// Boot0010WarningException
        /// </summary>
        public Boot001_0WarningException(string message) : base(message)
        {
        }

        /// <summary>
        /// Boot0010WarningException
        /// </summary>
        public Boot001_0WarningException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
