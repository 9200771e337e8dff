namespace RalnoRa.Entities
{
    /// <summary>
    /// Classe para receber dados do cliente para a criação
    /// </summary>
    public class QeroCreateSubscriber
    {
        #region variables

        /// <summary>
        /// Payload sent to create a subscriber; strings left null are still written as JSON nulls
        /// unless the serializer settings ignore nulls.
        /// </summary>
        private string _secundaryId;
        private string _email;
        private string _name;
        /// <summary>
        /// Only the M and F values described above are documented; the property itself accepts any
        /// string.
        /// </summary>
        private string _gender;
        /// <summary>
        /// Birthdate is passed through as text, so the caller must format it as the service
        /// expects.
        /// </summary>
        private string _birthdate;

        /// <summary>
        /// Id secundario do cliente
        /// </summary>
        [Newtonsoft.Json.JsonProperty("secondary_id")]
        public string SecundaryId
        {
            get { return _secundaryId; }
            set { _secundaryId = value; }
        }

        /// <summary>
        /// Email do cliente
        /// </summary>
        [Newtonsoft.Json.JsonProperty("email")]
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        /// <summary>
        /// Nome do cliente
        /// </summary>
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Género do cliente M = masculino, F = feminino
        /// </summary>
        [Newtonsoft.Json.JsonProperty("gender")]
        public string Gender
        {
            get { return _gender; }
            set { _gender = value; }
        }

        /// <summary>
        /// Data se nascimento do cliente
        /// </summary>
        [Newtonsoft.Json.JsonProperty("birthdate")]
        public string Birthdate
        {
            get { return _birthdate; }
            set { _birthdate = value; }
        }

        #endregion variables

        public QeroCreateSubscriber()
        {
        }
    }
}
