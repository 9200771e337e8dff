/*
 * Web API settings stored as a JSON config under the fixed Id "WebAPISettings" with an empty
 * SecondaryId. The constructor sets defaults for UPnP, HTTP access, the update interval and both
 * ports. Deserialize parses into a temporary instance and copies each settable property onto this
 * one, returning false when the text fails to parse or yields null. Serialize writes the public
 * properties as JSON, including the read-only Id and SecondaryId; having no setters, those two are
 * not read back.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    public class WebAPISettings : IConfig
    {
        public WebAPISettings()
        {
            this.UseUPnP = true;
            this.AllowHttpAccess = true;
            this.HostUpdateInterval = 900000;
            this.HttpPort = 9888;
            this.HttpsPort = 9088;
        }

        public string Id
        {
            get
            {
                return "WebAPISettings";
            }
        }

        public string SecondaryId
        {
            get
            {
                return "";
            }
        }

        public long InternalVersion { get; set; }

        public DateTime LastHostUpdateDate { get; set; }

        public int APITerminal {get;set;}

        public bool UseUPnP { get; set; }

        public bool AllowHttpAccess { get; set; }

        public bool UseCustomCertificate { get; set; }

        public string CertificatePath { get; set; }

        public string CertificatePassword { get; set; }

        public int HostUpdateInterval { get; set; }

        public bool UseCustomHostAndPorts { get; set; }

        public string Hostname { get; set; }

        public int HttpPort {get;set;}

        public int HttpsPort {get;set;}


        public bool Deserialize(string objectString)
        {
            WebAPISettings ws;

            try
            {
                // Newtonsoft builds the object through the parameterless constructor and then sets
                // only the keys present, so text that omits HttpPort leaves it at 9888 and the
                // copied value is 9888.
                ws = JsonConvert.DeserializeObject<WebAPISettings>(objectString);
            }
            catch (Exception)
            {
                // Malformed text returns false before any property is touched, so this instance
                // keeps its previous values.
                return false;
            }

            // The JSON literal null deserializes to a null reference and ends in false, again with
            // nothing changed.
            if (ws != null)
            {
                // Values are copied into this instance because callers keep their existing
                // reference; a property added to the class must also be added to this list or it
                // will not be loaded.
                this.InternalVersion = ws.InternalVersion;
                this.LastHostUpdateDate = ws.LastHostUpdateDate;
                this.APITerminal = ws.APITerminal;
                this.UseUPnP = ws.UseUPnP;
                this.AllowHttpAccess = ws.AllowHttpAccess;
                this.UseCustomCertificate = ws.UseCustomCertificate;
                this.CertificatePath = ws.CertificatePath;
                this.CertificatePassword = ws.CertificatePassword;
                this.HostUpdateInterval = ws.HostUpdateInterval;
                this.UseCustomHostAndPorts = ws.UseCustomHostAndPorts;
                this.Hostname = ws.Hostname;
                this.HttpPort = ws.HttpPort;
                this.HttpsPort = ws.HttpsPort;

                return true;
            }

            return false;
        }

        public string Serialize()
        {
            if (this != null) return JsonConvert.SerializeObject(this);
            else return "";
        }
    }
}
