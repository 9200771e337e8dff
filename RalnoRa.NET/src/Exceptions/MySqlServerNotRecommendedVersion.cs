using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// The server works but is not of a recommended version; shown once as a warning.
    /// </summary>
    public class MySqlServerNotRecommendedVersion : Exception
    {
        public string ServerVersion { get; }

        public MySqlServerNotRecommendedVersion(string serverVersion) : base("MySQL server version " + serverVersion + " is not a recommended version.")
        {
            ServerVersion = serverVersion;
        }
    }
}
