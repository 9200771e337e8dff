using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MySqlConnector;
using RalnoRa.Exceptions;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class MySqlDA
    {
        // Server variables (SHOW VARIABLES), names in lower case; filled by BuildMySQLConfigurationDictionary.
        private Dictionary<string, string> _mySqlConfiguration;

        /// <summary>
        /// Reads the server's variables (version, lower_case_table_names, ...) and its storage engines
        /// on a server-level connection, so it works before the database exists.
        /// </summary>
        public void BuildMySQLConfigurationDictionary()
        {
            Dictionary<string, string> configuration = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                using (MySqlConnection conn = new MySqlConnection(BuildConnectionString(false)))
                {
                    conn.Open();
                    using (MySqlCommand cmd = new MySqlCommand("show variables;", conn))
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                            configuration[reader.GetString(0)] = reader.IsDBNull(1) ? "" : reader.GetString(1);
                    }
                    using (MySqlCommand cmd = new MySqlCommand("select support from information_schema.ENGINES where engine = 'InnoDB';", conn))
                    {
                        object support = cmd.ExecuteScalar();
                        configuration["innodb_support"] = support == null ? "NO" : support.ToString();
                    }
                }
                _mySqlConfiguration = configuration;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                _mySqlConfiguration = null;
            }
        }

        /// <summary>
        /// Stops the start when the server cannot hold the program's database: older than MySQL 5.5
        /// (MariaDB counts as 5.5 and above), table names not kept in lower case, or no InnoDB.
        /// </summary>
        public void MySqlConfigurationCriticalCheck()
        {
            if (_mySqlConfiguration == null)
                BuildMySQLConfigurationDictionary();
            if (_mySqlConfiguration == null)
                throw new UnableToCheckMySQLServerConfigurationException(null);

            string version = GetConfigurationValue("version");
            Version parsed = ParseServerVersion(version);
            if (parsed == null || parsed < new Version(5, 5))
                throw new MySqlServerInvalidVersionException(version);

            string lowerCase = GetConfigurationValue("lower_case_table_names");
            if (lowerCase != "1")
                throw new MySqlServerLowerCaseTableNamesException(lowerCase);

            string innoDb = GetConfigurationValue("innodb_support").ToUpperInvariant();
            if (innoDb != "YES" && innoDb != "DEFAULT")
                throw new MySqlServerInnoDbException();
        }

        /// <summary>
        /// Warns (MySqlServerNotRecommendedVersion) when the server is older than the versions
        /// recommended: MySQL 5.7 or MariaDB 10.3.
        /// </summary>
        public void MySqlConfigurationWarningCheck()
        {
            if (_mySqlConfiguration == null)
                BuildMySQLConfigurationDictionary();
            if (_mySqlConfiguration == null)
                throw new UnableToCheckMySQLServerConfigurationException(null);

            string version = GetConfigurationValue("version");
            Version parsed = ParseServerVersion(version);
            bool isMariaDb = version.IndexOf("mariadb", StringComparison.OrdinalIgnoreCase) >= 0;
            Version recommended = isMariaDb ? new Version(10, 3) : new Version(5, 7);
            if (parsed == null || parsed < recommended)
                throw new MySqlServerNotRecommendedVersion(version);
        }

        private string GetConfigurationValue(string name)
        {
            string value;
            return _mySqlConfiguration != null && _mySqlConfiguration.TryGetValue(name, out value) ? value : "";
        }

        /// <summary>"10.11.6-MariaDB-0+deb12u1" gives 10.11.6; null when there is no version number.</summary>
        private static Version ParseServerVersion(string version)
        {
            Match m = Regex.Match(version ?? "", @"^(\d+)\.(\d+)(?:\.(\d+))?");
            if (!m.Success)
                return null;
            return new Version(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0);
        }
    }
}
