/*
 * Holds the reply to a series query: a result object plus an array of series records. The
 * constructor creates an empty result, so InfoResultOper is not null by default. InfoSerie stays
 * null until it is set.
 */
using System.Xml.Serialization;

namespace RalnoRa.Entities
{
    public class ConsultSeriesCommunicationResp
    {
        private OperationResultInfo _infoResultOperField;

        private SeriesInfo[] _infoSerieField;

        public ConsultSeriesCommunicationResp()
        {
            this._infoResultOperField = new OperationResultInfo();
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

        public SeriesInfo[] InfoSerie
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

        /// <summary>
        /// Success means the result code string equals "2002" exactly. A null result object gives
        /// false instead of throwing, and any other code, such as "2001", also gives false.
        /// </summary>
        public bool IsValidResponse
        {
            get
            {
                if(this._infoResultOperField != null && this._infoResultOperField.CodResultOper == "2002")
                {
                    return true;
                }
                
                return false;
            }
        }
    }
}
