using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// Raised when the partner has set a block on the licence that is not yet in effect.
    /// </summary>
    public class LicPartnerBlockWarningException : Exception
    {
        public string ErrorMessage { get; }
        /// <summary>
        /// The date the partner block will take effect.
        /// </summary>
        public DateTime BlockDate { get; }

        /// <summary>
        /// LicPartnerBlockWarningException
        /// </summary>
        public LicPartnerBlockWarningException(DateTime blockDate, string errorMessage) : base(errorMessage)
        {
            this.BlockDate = blockDate;
            this.ErrorMessage = errorMessage;
        }
    }
}
