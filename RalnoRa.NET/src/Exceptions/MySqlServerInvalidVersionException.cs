using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// The MySQL/MariaDB server is older than the oldest version the program works with.
    /// </summary>
    public class MySqlServerInvalidVersionException : Exception
    {
        public string ServerVersion { get; }

        public MySqlServerInvalidVersionException(string serverVersion) : base("MySQL server version " + serverVersion + " is not supported.")
        {
            ServerVersion = serverVersion;
        }
    }
}
