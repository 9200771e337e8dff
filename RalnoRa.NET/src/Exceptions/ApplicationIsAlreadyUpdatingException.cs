using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// Another terminal is updating the database structure; this one must wait until it ends.
    /// </summary>
    public class ApplicationIsAlreadyUpdatingException : Exception
    {
        /// <summary>Number of the terminal that holds the update.</summary>
        public int TerminalNumber { get; }

        public ApplicationIsAlreadyUpdatingException(int terminalNumber) : base("Terminal " + terminalNumber + " is updating the database.")
        {
            TerminalNumber = terminalNumber;
        }
    }
}
