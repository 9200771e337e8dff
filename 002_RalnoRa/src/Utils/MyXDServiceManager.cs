using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using RalnoRa.Entities;
using RalnoRa.License;

namespace RalnoRa.Utils
{
    /// <summary>
    /// JSON client of the licensing service's account API: boot data of a licence, the values the
    /// program reports (password, last mobile sync, used modules, installation data, module log)
    /// and the registry of connected apps and devices (credentials and the host address of the web
    /// API). It talks to the same service as MyXDOldService, under "api/", authenticated by the
    /// same licence token. When MyXD.ValidateOnlineLicense is off no request is sent. Failures
    /// throw, except GetBootData, which returns null so the caller falls back to the old service.
    /// </summary>
    public class MyXDServiceManager
    {
        private static readonly string WEB_SERVICE_URI = ConfigurationManager.AppSettings["MyXDServiceUri"] ?? "https://licensing.example/";

        private readonly string _baseUri;

        private MyXDServiceManager(string baseUri)
        {
            _baseUri = baseUri.EndsWith("/") ? baseUri : baseUri + "/";
        }

        public static MyXDServiceManager CreateNew()
        {
            return new MyXDServiceManager(WEB_SERVICE_URI);
        }

        public LicenseBootData GetBootData(string licenceNumber)
        {
            try
            {
                return Request<LicenseBootData>("GET", "api/licences/" + Uri.EscapeDataString(licenceNumber) + "/boot", null);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        public void SetMyXDPassword(string licenceNumber, string password)
        {
            Request<object>("POST", "api/licences/" + Uri.EscapeDataString(licenceNumber) + "/password", new { Password = password });
        }

        public void SetLastMobileSync(string licenceNumber, DateTime date)
        {
            Request<object>("POST", "api/licences/" + Uri.EscapeDataString(licenceNumber) + "/mobilesync", new { Date = date });
        }

        public void SaveUsedModules(UsedModule usedModule)
        {
            Request<object>("POST", "api/licences/" + Uri.EscapeDataString(usedModule.LicenseNumber) + "/modules", usedModule);
        }

        public void SaveApplicationData(ApplicationData applicationData)
        {
            Request<object>("POST", "api/licences/" + Uri.EscapeDataString(applicationData.CountryKey + "." + applicationData.KeyId) + "/application", applicationData);
        }

        public void AddLogEntry(string licenceNumber, string module, DateTime date)
        {
            Request<object>("POST", "api/licences/" + Uri.EscapeDataString(licenceNumber) + "/log", new { Module = module, Date = date });
        }

        /// <summary>
        /// The active credentials registered for this login, or null when there are none.
        /// </summary>
        public MyXDCredentials MatchActiveCredentials(MyXDLogin login)
        {
            return Request<MyXDCredentials>("POST", "api/credentials/match", login);
        }

        public void AddCredentials(MyXDCredentials credentials)
        {
            Request<object>("POST", "api/credentials", credentials);
        }

        /// <summary>
        /// The device entry registered under these credentials, or null when there is none.
        /// </summary>
        public MyXDMobileId GetMobileIdentificationFromCredentials(string credentialId)
        {
            return Request<MyXDMobileId>("GET", "api/credentials/" + Uri.EscapeDataString(credentialId) + "/device", null);
        }

        /// <summary>
        /// Publishes the device entry (its DeviceId holds the web API's addresses).
        /// </summary>
        public void UpdateHostDevice(string credentialId, MyXDMobileId device, bool useCustomHostAndPorts)
        {
            Request<object>("PUT", "api/credentials/" + Uri.EscapeDataString(credentialId) + "/device?customHost=" + (useCustomHostAndPorts ? "true" : "false"), device);
        }

        /// <summary>
        /// Sends the body as JSON and reads the reply as T; an empty reply (or 404) gives default(T).
        /// </summary>
        private T Request<T>(string method, string path, object body)
        {
            if (!MyXD.ValidateOnlineLicense)
                return default(T);

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(_baseUri + path);
            webRequest.Method = method;
            webRequest.Accept = "application/json";
            webRequest.Timeout = 60000;
            webRequest.Headers.Add("Authorization", "Token " + Hash.GetHash(XDLicence.Number + "<TOKEN_SALT>", Hash.HashType.MD5UTF8));

            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                webRequest.ContentType = "application/json";
                webRequest.ContentLength = bytes.Length;
                using (Stream stream = webRequest.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    string json = reader.ReadToEnd();
                    return string.IsNullOrWhiteSpace(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
                }
            }
            catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                return default(T);
            }
        }
    }
}
