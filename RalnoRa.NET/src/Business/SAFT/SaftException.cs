/*
 * Exception type for the SAFT business code. Each constructor either passes a message straight to
 * Exception or builds one with string.Format, and can keep an inner exception as the cause.
 */
using System;

namespace RalnoRa.Business.SAFT
{
    public class SaftException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SaftException()
        {
        }

        public SaftException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// string.Format throws FormatException if the format names more placeholders than args
        /// supplies.
        /// </summary>
        public SaftException(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }

        /// <summary>
        /// Construtor
        /// </summary>
        public SaftException(string message, Exception innerException)
            : base(message, innerException)
        {
        }


        /// <summary>
        /// The params array has to come last, so the inner exception sits between the format and
        /// its arguments.
        /// </summary>
        public SaftException(string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException)
        {
        }
    }
}
