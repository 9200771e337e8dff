using System;

namespace RalnoRa.Exceptions
{
    /// <summary>
    /// Raised when the partner has blocked the licence and the block date has been reached.
    /// </summary>
    public class LicPartnerBlockErrorException : Exception
    {
        public string ErrorMessage { get; }
        /// <summary>
        /// The date the partner block took effect.
        /// </summary>
        public DateTime BlockDate { get; }

        /// <summary>
        /// LicPartnerBlockErrorException
        /// </summary>
        public LicPartnerBlockErrorException(DateTime blockDate, string errorMessage) : base(errorMessage)
        {
            this.BlockDate = blockDate;
            this.ErrorMessage = errorMessage;
        }
    }
}
