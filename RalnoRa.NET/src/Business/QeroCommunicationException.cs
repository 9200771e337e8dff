using System;

namespace RalnoRa.Business
{
    /// <summary>
    /// The loyalty service gave no answer or refused the call; the message is the service's.
    /// </summary>
    public class QeroCommunicationException : Exception
    {
        public QeroCommunicationException(string message) : base(message)
        {
        }

        /// <summary>
        /// The error body the service sent with a refused call; null when it sent none.
        /// </summary>
        public Entities.Qero.QeroProtocolError ProtocolError { get; set; }
    }
}
