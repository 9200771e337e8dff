using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Record of a movement whose send failed, kept so it can be retried; it carries no JSON
    /// attributes, so if serialized, the C# member names are used as keys.
    /// </summary>
    public class QeroContingency
    {
        #region variables
        private Guid _documentGuid;
        private string _phoneNumber;
        /// <summary>
        /// Holds the already built request body so a retry resends exactly what failed rather than
        /// rebuilding it from the document.
        /// </summary>
        private string _contentRequest;
        private QeroErrorSource _errorSource;
        private string _errorDescription;
        /// <summary>
        /// The limit of 3 is not enforced here; callers that retry must compare and increment this
        /// count themselves.
        /// </summary>
        private int _attempts;

        /// <summary>
        /// GUID do documento contingenciado (prpCode)
        /// </summary>
        public Guid DocumentGuid
        {
            get { return _documentGuid; }
            set { _documentGuid = value; }
        }

        /// <summary>
        /// Numero do telemovel
        /// </summary>
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { _phoneNumber = value; }
        }

        /// <summary>
        /// Corpo da mensagem
        /// </summary>
        public string ContentRequest
        {
            get { return _contentRequest; }
            set { _contentRequest = value; }
        }

        /// <summary>
        /// Tipo de movimento
        /// </summary>
        public QeroMovementType MovementType { get; set; }

        /// <summary>
        /// Onde é que ocorreu o erro
        /// </summary>
        public QeroErrorSource ErrorSource
        {
            get { return _errorSource; }
            set { _errorSource = value; }
        }

        /// <summary>
        /// Detalhe do erro
        /// </summary>
        public string ErrorDescription
        {
            get { return _errorDescription; }
            set { _errorDescription = value; }
        }

        /// <summary>
        /// Tentativas de envio de movimento (até 3)
        /// </summary>
        public int Attempts
        {
            get { return _attempts; }
            set { _attempts = value; }
        }

        #endregion variables

        /// <summary>
        /// Leaves Attempts at 0 and DocumentGuid at Guid.Empty, so a new record must be filled
        /// before it identifies a document.
        /// </summary>
        public QeroContingency()
        {
        }
    }
}
