namespace RalnoRa.Entities.AirMenu
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Net;
    using System.Text;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Client of the AirMenu online ordering service. It logs in with the account's user and
    /// password (AmJSONLogin), keeps the session it gets, and asks for the enterprise's data
    /// (AmJSONResquestEntity: enterprise and session). The service address is the setting
    /// AirMenuServiceUri; without it every call fails with an AirMenuException.
    /// </summary>
    public class AirMenuAPI
    {
        /// <summary>How an order reaches the customer (the table name of a delivery order).</summary>
        public enum AmbrosioEnterpriseType
        {
            Delivery,
            TakeAway
        }

        private static readonly string ServiceUri = ConfigurationManager.AppSettings["AirMenuServiceUri"];

        private readonly AmJSONLogin _login;
        private string _sessionId;

        /// <param name="login">Logs in at once; otherwise the first request does.</param>
        public AirMenuAPI(string username, string password, bool login)
        {
            _login = new AmJSONLogin(username, password);
            if (login)
                Login();
        }

        public string EnterpriseId { get; set; }

        /// <summary>The address of each table's QR code page of the enterprise.</summary>
        public List<AirMenuTableUrl> GetQRCodeIdentifiers()
        {
            if (_sessionId == null)
                Login();

            AmJSONResquestEntity request = new AmJSONResquestEntity();
            request.enterpriseId = EnterpriseId;
            request.sessionId = _sessionId;

            string response = Post("tables/qrcodes", JsonConvert.SerializeObject(request));
            return JsonConvert.DeserializeObject<List<AirMenuTableUrl>>(response) ?? new List<AirMenuTableUrl>();
        }

        private void Login()
        {
            JObject response = JObject.Parse(Post("login", JsonConvert.SerializeObject(_login)));
            string sessionId = (string)response["sessionId"];
            if (string.IsNullOrWhiteSpace(sessionId))
                throw new AirMenuException("AirMenu login refused for user " + _login.username + ".");
            _sessionId = sessionId;
        }

        private static string Post(string path, string json)
        {
            if (string.IsNullOrWhiteSpace(ServiceUri))
                throw new AirMenuException("The AirMenu service address (setting AirMenuServiceUri) is not set.");

            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                try
                {
                    return client.UploadString(ServiceUri.TrimEnd('/') + "/" + path, "POST", json);
                }
                catch (WebException ex)
                {
                    throw new AirMenuException("AirMenu request " + path + " failed: " + ex.Message);
                }
            }
        }
    }
}
