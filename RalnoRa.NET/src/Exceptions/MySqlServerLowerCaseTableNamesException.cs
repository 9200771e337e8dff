using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// The server does not keep table names in lower case (lower_case_table_names is not 1), which the program's SQL needs since it mixes the case of table names.
    /// </summary>
    public class MySqlServerLowerCaseTableNamesException : Exception
    {
        public string Value { get; }

        public MySqlServerLowerCaseTableNamesException(string value) : base("MySQL server lower_case_table_names is " + value + ", it must be 1.")
        {
            Value = value;
        }
    }
}
