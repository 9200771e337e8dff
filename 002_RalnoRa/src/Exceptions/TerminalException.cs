using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// The terminal of xd.ini does not exist in the database: the program cannot start on it.
    /// </summary>
    public class TerminalException : Exception
    {
        public TerminalException(string message) : base(message)
        {
        }
    }
}
