namespace RalnoRa.Entities
{
    /// <summary>
    /// Body for adding points by hand; the three Required fields are not checked here.
    /// </summary>
    public class QeroManualPoints
    {
        #region variables
        private string _externalDate;
        /// <summary>
        /// Points are sent as a string, so the caller decides the number format.
        /// </summary>
        private string _points;
        private string _reason;
        /// <summary>
        /// Being an int, an unset value is 0 and is still serialized, so "optional" here means 0 is
        /// sent unless null values are handled elsewhere.
        /// </summary>
        private int _expireDays;

        public QeroManualPoints()
        {
        }

        /// <summary>
        /// Data do documento -- Required
        /// </summary>
        [Newtonsoft.Json.JsonProperty("external_date")]
        public string ExternalDate
        {
            get { return _externalDate; }
            set { _externalDate = value; }
        }

        /// <summary>
        /// Pontos a adicionar -- Required
        /// </summary>
        [Newtonsoft.Json.JsonProperty("points")]
        public string Points
        {
            get { return _points; }
            set { _points = value; }
        }

        /// <summary>
        /// Motivo da adição de pontos manual -- Required
        /// </summary>
        [Newtonsoft.Json.JsonProperty("reason")]
        public string Reason
        {
            get { return _reason; }
            set { _reason = value; }
        }

        /// <summary>
        /// Validade dos pontos (opcional)
        /// </summary>
        [Newtonsoft.Json.JsonProperty("expire_days")]
        public int ExpireDays
        {
            get { return _expireDays; }
            set { _expireDays = value; }
        }

        #endregion variables
    }
}
