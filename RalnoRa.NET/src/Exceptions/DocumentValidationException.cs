using System;

namespace RalnoRa.Utils
{
    /// <summary>
    /// A document failed a check before it was saved; the message says which.
    /// </summary>
    public class DocumentValidationException : Exception
    {
        public DocumentValidationException(string message) : base(message)
        {
        }
    }
}
