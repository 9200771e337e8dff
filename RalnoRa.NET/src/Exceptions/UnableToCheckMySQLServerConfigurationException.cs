using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// The server configuration could not be read, so the checks before using the database cannot be made.
    /// </summary>
    public class UnableToCheckMySQLServerConfigurationException : Exception
    {
        public UnableToCheckMySQLServerConfigurationException(Exception innerException) : base("Unable to read the MySQL server configuration.", innerException)
        {
        }
    }
}
