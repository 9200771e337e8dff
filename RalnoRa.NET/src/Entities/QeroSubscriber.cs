namespace RalnoRa.Entities
{
    /// <summary>
    /// Subscriber record returned by the service; almost everything is a string, so numbers and
    /// dates must be parsed by the reader.
    /// </summary>
    public class QeroSubscriber
    {
        #region variables
        /// <summary>
        /// Status is compared as text, A for active and D for deleted, not as a number as on
        /// QeroClient.
        /// </summary>
        private string _status;
        /// <summary>
        /// Client id is a string here but an int on QeroClient, so the two must be converted before
        /// they are matched.
        /// </summary>
        private string _clientId;
        /// <summary>
        /// The secondary id is the card value the customer presents and is what movements send as
        /// secondary_id.
        /// </summary>
        private string _secundaryId;
        /// <summary>
        /// Holds a generated email when the card is not an email, so it must not be treated as a
        /// real contact address.
        /// </summary>
        private string _terciaryId;
        private string _email;
        private string _name;
        private string _hashEGoi;
        private string _createdOn;
        private string _createdLog;
        private string _updatedOn;
        private string _updatedLog;
        private string _createdWhere;
        private string _birthdate;
        private string _address;
        private string _zipCode;
        private string _locality;
        private string _lastSale;
        private string _gender;
        /// <summary>
        /// Mapped to the JSON key total_spent despite the member name; decimal keeps cents exact.
        /// </summary>
        private decimal _totalSpend;
        /// <summary>
        /// A missing key deserializes to 0, the same as a subscriber with no purchases.
        /// </summary>
        private int _movementCount;

        /// <summary>
        /// Estado da assinatura (estado: A = Ativo, D = Apagado)
        /// </summary>
        [Newtonsoft.Json.JsonProperty("status")]
        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// Id do cliente
        /// </summary>
        [Newtonsoft.Json.JsonProperty("client_id")]
        public string ClientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }

        /// <summary>
        /// O cartão que o cliente utiliza no qero, pode ser email, telemovel, número de assinante, etc
        /// </summary>
        [Newtonsoft.Json.JsonProperty("secondary_id")]
        public string SecundaryId
        {
            get { return _secundaryId; }
            set { _secundaryId = value; }
        }

        /// <summary>
        /// Terciary id é um emaíl automático quando não se usa emaíl como campo identificador, ex -- nº assinante, telemovel, etc.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("terciary_id")]
        public string TerciaryId
        {
            get { return _terciaryId; }
            set { _terciaryId = value; }
        }

        /// <summary>
        /// Email da assinatura
        /// </summary>
        [Newtonsoft.Json.JsonProperty("email")]
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        /// <summary>
        /// Nome da assinatura
        /// </summary>
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Reference utilizada para o EGoi
        /// </summary>
        [Newtonsoft.Json.JsonProperty("hash_egoi")]
        public string HashEGoi
        {
            get { return _hashEGoi; }
            set { _hashEGoi = value; }
        }

        /// <summary>
        /// Data de criação
        /// </summary>
        [Newtonsoft.Json.JsonProperty("created_on")]
        public string CreatedOn
        {
            get { return _createdOn; }
            set { _createdOn = value; }
        }

        /// <summary>
        /// User ou rota que criou o subscritor
        /// </summary>
        [Newtonsoft.Json.JsonProperty("created_log")]
        public string CreatedLog
        {
            get { return _createdLog; }
            set { _createdLog = value; }
        }

        /// <summary>
        /// Data da ultima atualização
        /// </summary>
        [Newtonsoft.Json.JsonProperty("updated_on")]
        public string UpdatedOn
        {
            get { return _updatedOn; }
            set { _updatedOn = value; }
        }

        /// <summary>
        /// User ou rota que fez a ultima atualização
        /// </summary>
        [Newtonsoft.Json.JsonProperty("updated_log")]
        public string UpdatedLog
        {
            get { return _updatedLog; }
            set { _updatedLog = value; }
        }

        /// <summary>
        /// Existe para a origem da criação da assinatura ou qualquer notificação
        /// </summary>
        [Newtonsoft.Json.JsonProperty("created_where")]
        public string CreatedWhere
        {
            get { return _createdWhere; }
            set { _createdWhere = value; }
        }

        /// <summary>
        /// Data de nascimento
        /// </summary>
        [Newtonsoft.Json.JsonProperty("birthdate")]
        public string Birthdate
        {
            get { return _birthdate; }
            set { _birthdate = value; }
        }

        /// <summary>
        /// Morada
        /// </summary>
        [Newtonsoft.Json.JsonProperty("address")]
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        /// <summary>
        /// Código postal
        /// </summary>
        [Newtonsoft.Json.JsonProperty("zipcode")]
        public string ZipCode
        {
            get { return _zipCode; }
            set { _zipCode = value; }
        }

        /// <summary>
        /// Localidade
        /// </summary>
        [Newtonsoft.Json.JsonProperty("locality")]
        public string Locality
        {
            get { return _locality; }
            set { _locality = value; }
        }

        /// <summary>
        /// Data da ultima venda
        /// </summary>
        [Newtonsoft.Json.JsonProperty("last_sale")]
        public string LastSale
        {
            get { return _lastSale; }
            set { _lastSale = value; }
        }

        /// <summary>
        /// Género
        /// </summary>
        [Newtonsoft.Json.JsonProperty("gender")]
        public string Gender
        {
            get { return _gender; }
            set { _gender = value; }
        }

        /// <summary>
        /// Total gasto na loja
        /// </summary>
        [Newtonsoft.Json.JsonProperty("total_spent")]
        public decimal TotalSpend
        {
            get { return _totalSpend; }
            set { _totalSpend = value; }
        }

        /// <summary>
        /// Número de compras do cliente
        /// </summary>
        [Newtonsoft.Json.JsonProperty("movement_count")]
        public int MovementCount
        {
            get { return _movementCount; }
            set { _movementCount = value; }
        }

        #endregion variables

        public QeroSubscriber()
        {
        }
    }
}
