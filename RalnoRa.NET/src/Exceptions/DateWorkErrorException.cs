/*
 * Reports an error about a work date. The message is kept in two places: the base Exception
 * message and ErrorMessage. The work date is stored too when the caller supplies one.
 */
using System;

namespace RalnoRa.Exceptions
{
    public class DateWorkErrorException : Exception
    {
        /// <summary>
        /// Stays null after the parameterless constructor, even though the base Message then holds
        /// a default text.
        /// </summary>
        public string ErrorMessage { get; }
        /// <summary>
        /// Only the (dateWork, errorMessage) constructor sets this; the other constructors leave it
        /// at DateTime.MinValue.
        /// </summary>
        public DateTime XDDateWork { get; }

        /// <summary>
        /// DateWorkErrorException
        /// </summary>
        public DateWorkErrorException(DateTime dateWork, string errorMessage) : base(errorMessage)
        {
            this.XDDateWork = dateWork;
            this.ErrorMessage = errorMessage;
        }

        /// <summary>
        /// DateWorkErrorException
        /// </summary>
        public DateWorkErrorException()
        {

        }

        /// <summary>
        /// DateWorkErrorException
        /// </summary>
        public DateWorkErrorException(string message) : base(message)
        {
            this.ErrorMessage = message;
        }

        /// <summary>
        /// DateWorkErrorException
        /// </summary>
        public DateWorkErrorException(string message, Exception innerException) : base(message, innerException)
        {
            this.ErrorMessage = message;
        }
    }
}
