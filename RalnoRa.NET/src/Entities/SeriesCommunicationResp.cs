/*
 * Holds the reply to one series operation: which operation was sent, its result info, and one
 * series record. The constructor records the operation and creates an empty result object.
 * IsValidResponse picks the expected success code by operation: Register needs "2001", Cancel
 * "2003" and Finish "2004". Any other code, a null result, or an operation outside these three
 * gives false.
 */
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class SeriesCommunicationResp
    {
        private SeriesCommunicationOperation _operation;

        private OperationResultInfo _infoResultOperField;

        private SeriesInfo _infoSerieField;

        public SeriesCommunicationResp(SeriesCommunicationOperation operation)
        {
            this._operation = operation;
            this._infoResultOperField = new OperationResultInfo();
        }

        /// <summary>
        /// Changing Operation after the reply is filled in changes which code IsValidResponse
        /// accepts.
        /// </summary>
        public SeriesCommunicationOperation Operation
        {
            get
            {
                return this._operation;
            }
            set
            {
                this._operation = value;
            }
        }

        public OperationResultInfo InfoResultOper
        {
            get
            {
                return this._infoResultOperField;
            }
            set
            {
                this._infoResultOperField = value;
            }
        }

        public SeriesInfo InfoSerie
        {
            get
            {
                return this._infoSerieField;
            }
            set
            {
                this._infoSerieField = value;
            }
        }

        public bool IsValidResponse
        {
            get
            {
                if (this._infoResultOperField == null)
                {
                    return false;
                }

                // For example, a Cancel reply carrying "2001" fails the Cancel test, breaks out of
                // the switch, and returns false at the end, even though "2001" is Register's
                // success code.
                switch (this._operation)
                {
                    case SeriesCommunicationOperation.Register:

                        if (this._infoResultOperField.CodResultOper == "2001")
                        {
                            return true;
                        }

                    break;
                    
                    case SeriesCommunicationOperation.Cancel:
                        if (this._infoResultOperField.CodResultOper == "2003")
                        {
                            return true;
                        }
            
                    break;

                    case SeriesCommunicationOperation.Finish:
                        if (this._infoResultOperField.CodResultOper == "2004")
                        {
                            return true;
                        }

                    break;

                    default:
                        return false;
                }

                return false;
            }
        }
    }
    
}
