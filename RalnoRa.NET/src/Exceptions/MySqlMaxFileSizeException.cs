using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// A file is larger than the MySQL server accepts in one statement (max_allowed_packet).
    /// </summary>
    public class MySqlMaxFileSizeException : Exception
    {
        public MySqlMaxFileSizeException() : base("The file is larger than the database server accepts.")
        {
        }
    }
}
