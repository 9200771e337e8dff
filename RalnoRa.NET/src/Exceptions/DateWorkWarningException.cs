using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// Raised while the licence is still within its offline limit but close to it.
    /// </summary>
    public class DateWorkWarningException : Exception
    {
        public string ErrorMessage { get; }
        /// <summary>
        /// The work date the warning counts from.
        /// </summary>
        public DateTime XDDateWork { get; }

        /// <summary>
        /// DateWorkWarningException
        /// </summary>
        public DateWorkWarningException(DateTime xDDateWork, string errorMessage) : base(errorMessage)
        {
            this.XDDateWork = xDDateWork;
            this.ErrorMessage = errorMessage;
        }
    }
}
