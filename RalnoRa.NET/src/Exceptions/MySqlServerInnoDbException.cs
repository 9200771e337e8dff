using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// The server has no InnoDB storage engine, which the program needs for transactions and foreign keys.
    /// </summary>
    public class MySqlServerInnoDbException : Exception
    {
        public MySqlServerInnoDbException() : base("MySQL server has no InnoDB engine.")
        {
        }
    }
}
