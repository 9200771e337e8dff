using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// The terminal named in the settings is not configured in the database.
    /// </summary>
    public class TerminalException : Exception
    {
        public TerminalException(string message) : base(message)
        {
        }
    }
}
