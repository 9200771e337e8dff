namespace RalnoRa.Entities
{
    /// <summary>
    /// Respostas da api do qero para os verbos get/patch/post
    /// </summary>
    public class QeroClient
    {
        #region variables
        /// <summary>
        /// Every field is filled only by Newtonsoft.Json from the JSON property named on its public
        /// accessor; renaming a C# member is harmless, but changing an attribute string silently
        /// leaves the value at its default.
        /// </summary>
        private string _nif;
        private string _name;
        private string _folder;
        private string _mobile;
        private string _reason;
        /// <summary>
        /// Integer flags such as status, qero_app, demo_company and communication are read as int,
        /// so a JSON value that is not an integer or numeric string makes deserialization throw
        /// instead of yielding 0.
        /// </summary>
        private int _status;
        private string _address;
        private int _qeroApp;
        private int _clientId;
        private string _smartwifi;
        private string _companyId;
        /// <summary>
        /// Dates are kept as raw strings and never parsed here, so any format the service returns
        /// is accepted and comparisons must parse them first.
        /// </summary>
        private string _createdOn;
        private string _updatedOn;
        private string _createdLog;
        private string _firstLogin;
        /// <summary>
        /// Both API keys are held as plain strings on the same object that is serialized back for
        /// patch/post, so they travel with any outgoing copy of this object.
        /// </summary>
        private string _qeroApiKey;
        private string _sharedCard;
        /// <summary>
        /// Declared int while the other counters on the account come as strings; a missing value
        /// deserializes to 0, which cannot be told apart from an account with no subscriptions
        /// left.
        /// </summary>
        private int _subscribers;
        private string _updatedLog;
        private int _demoCompany;
        /// <summary>
        /// Identifiers company_id and user_type_id are strings here while client_id is an int, so
        /// the three must not be compared to each other without conversion.
        /// </summary>
        private string _userTypeId;
        private int _communication;
        private string _companyEmail;
        /// <summary>
        /// Kept as a string although it is described as a flag, unlike qero_app which is an int;
        /// code testing it must compare text, not a number.
        /// </summary>
        private string _showQeroApp;
        private string _externalApiKey;
        private string _subscribersDate;
        private string _companyStoreType;

        /// <summary>
        /// nif
        /// </summary>
        [Newtonsoft.Json.JsonProperty("nif")]
        public string NIF
        {
            get { return _nif; }
            set { _nif = value; }
        }

        /// <summary>
        /// nome do cliente
        /// </summary>
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// pasta (slug do cliente)
        /// </summary>
        [Newtonsoft.Json.JsonProperty("folder")]
        public string Folder
        {
            get { return _folder; }
            set { _folder = value; }
        }

        /// <summary>
        /// telemovel do cliente
        /// </summary>
        [Newtonsoft.Json.JsonProperty("mobile")]
        public string Mobile
        {
            get { return _mobile; }
            set { _mobile = value; }
        }

        /// <summary>
        /// motivo do estado Bloqueado
        /// </summary>
        [Newtonsoft.Json.JsonProperty("reason")]
        public string Reason
        {
            get { return _reason; }
            set { _reason = value; }
        }

        /// <summary>
        /// Estado da conta
        /// </summary>
        [Newtonsoft.Json.JsonProperty("status")]
        public int Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// Morada do cliente
        /// </summary>
        [Newtonsoft.Json.JsonProperty("address")]
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        /// <summary>
        /// flag de ativação do qero
        /// </summary>
        [Newtonsoft.Json.JsonProperty("qero_app")]
        public int QeroApp
        {
            get { return _qeroApp; }
            set { _qeroApp = value; }
        }

        /// <summary>
        /// id do cliente
        /// </summary>
        [Newtonsoft.Json.JsonProperty("client_id")]
        public int ClientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }

        /// <summary>
        /// email do sw
        /// </summary>
        [Newtonsoft.Json.JsonProperty("smartwifi")]
        public string Smartwifi
        {
            get { return _smartwifi; }
            set { _smartwifi = value; }
        }

        /// <summary>
        /// id da empresa qero
        /// </summary>
        [Newtonsoft.Json.JsonProperty("company_id")]
        public string CompanyId
        {
            get { return _companyId; }
            set { _companyId = value; }
        }

        /// <summary>
        /// data de criação da conta
        /// </summary>
        [Newtonsoft.Json.JsonProperty("created_on")]
        public string CreatedOn
        {
            get { return _createdOn; }
            set { _createdOn = value; }
        }

        /// <summary>
        /// data da ultima atualização da conta
        /// </summary>
        [Newtonsoft.Json.JsonProperty("updated_on")]
        public string UpdatedOn
        {
            get { return _updatedOn; }
            set { _updatedOn = value; }
        }

        /// <summary>
        /// nome de quem criou a conta (if admin)
        /// </summary>
        [Newtonsoft.Json.JsonProperty("created_log")]
        public string CreatedLog
        {
            get { return _createdLog; }
            set { _createdLog = value; }
        }

        /// <summary>
        ///data do primeiro login do cliente
        /// </summary>
        [Newtonsoft.Json.JsonProperty("first_login")]
        public string FirstLogin
        {
            get { return _firstLogin; }
            set { _firstLogin = value; }
        }

        /// <summary>
        /// api key do qero
        /// </summary>
        [Newtonsoft.Json.JsonProperty("qero_apikey")]
        public string QeroApiKey
        {
            get { return _qeroApiKey; }
            set { _qeroApiKey = value; }
        }

        /// <summary>
        /// cartão
        /// </summary>
        [Newtonsoft.Json.JsonProperty("shared_card")]
        public string SharedCard
        {
            get { return _sharedCard; }
            set { _sharedCard = value; }
        }

        /// <summary>
        /// nº de assinaturas disponíveis
        /// </summary>
        [Newtonsoft.Json.JsonProperty("subscribers")]
        public int Subscribers
        {
            get { return _subscribers; }
            set { _subscribers = value; }
        }

        /// <summary>
        /// nome de quem atualizou a conta
        /// </summary>
        [Newtonsoft.Json.JsonProperty("updated_log")]
        public string UpdatedLog
        {
            get { return _updatedLog; }
            set { _updatedLog = value; }
        }

        /// <summary>
        /// indica se é uma demonstração
        /// </summary>
        [Newtonsoft.Json.JsonProperty("demo_company")]
        public int DemoCompany
        {
            get { return _demoCompany; }
            set { _demoCompany = value; }
        }

        /// <summary>
        /// id do tipo de utilizador
        /// </summary>
        [Newtonsoft.Json.JsonProperty("user_type_id")]
        public string UserTypeId
        {
            get { return _userTypeId; }
            set { _userTypeId = value; }
        }

        /// <summary>
        /// indica se pretende ser contactado periodicamente sobre o qero
        /// </summary>
        [Newtonsoft.Json.JsonProperty("communication")]
        public int Communication
        {
            get { return _communication; }
            set { _communication = value; }
        }

        /// <summary>
        /// email da empresa
        /// </summary>
        [Newtonsoft.Json.JsonProperty("company_email")]
        public string CompanyEmail
        {
            get { return _companyEmail; }
            set { _companyEmail = value; }
        }

        /// <summary>
        /// flag para a demonstração da app do qero ao cliente
        /// </summary>
        [Newtonsoft.Json.JsonProperty("show_qero_app")]
        public string ShowQeroApp
        {
            get { return _showQeroApp; }
            set { _showQeroApp = value; }
        }

        /// <summary>
        /// External api key
        /// </summary>
        [Newtonsoft.Json.JsonProperty("external_apikey")]
        public string ExternalApiKey
        {
            get { return _externalApiKey; }
            set { _externalApiKey = value; }
        }

        /// <summary>
        /// data dos subscribers
        /// </summary>
        [Newtonsoft.Json.JsonProperty("subscribers_date")]
        public string SubscribersDate
        {
            get { return _subscribersDate; }
            set { _subscribersDate = value; }
        }

        /// <summary>
        /// tipo de loja
        /// </summary>
        [Newtonsoft.Json.JsonProperty("company_store_type")]
        public string CompanyStoreType
        {
            get { return _companyStoreType; }
            set { _companyStoreType = value; }
        }

        #endregion variables

        /// <summary>
        /// Parameterless constructor is required so Newtonsoft.Json can create the object before
        /// assigning properties.
        /// </summary>
        public QeroClient()
        {
        }
    }
}
