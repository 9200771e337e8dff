using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// A user the operation needs does not exist or may not do it.
    /// </summary>
    public class UserException : Exception
    {
        public UserException(string message) : base(message)
        {
        }
    }
}
