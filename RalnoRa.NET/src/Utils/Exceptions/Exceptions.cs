using System;
using RalnoRa.Framework;

namespace RalnoRa.Utils.Exceptions
{
    /// <summary>
    /// Definition of RalnoRa general exceptions
    /// </summary>
    public class XDGeneralException : System.Exception
    {
        /// <summary>
        /// Error class constructor. Normally called from high session to declare possible errors
        /// on application execution
        /// </summary>
        /// <param name="message">Message to show on exception</param>
        public XDGeneralException(string message) : base(message)
        {

        }
        /// <summary>
        /// Add funcionality to exception.
        /// </summary>
        public DelegateCommand<CommandParameter> ActionCommand { get; set; }
    }

    /// <summary>
    /// Raised for document detail reference errors; carries only a message, with no command
    /// attached.
    /// </summary>
    public class DocumentDetailReferenceException : System.Exception
    {
        /// <summary>
        /// Error class constructor. Normally called entity methods to declare possible errors
        /// on application execution
        /// </summary>
        /// <param name="message">Message to show on exception</param>
        public DocumentDetailReferenceException(string message) : base(message)
        {
        }
    }
}
