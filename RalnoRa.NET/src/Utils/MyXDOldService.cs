/*
 * Talks to the licensing web service and turns its JSON replies into licence data. Each read
 * method posts through PerformRequest, strips square brackets so a one-element array reply parses
 * as a single object, and uses a field only when the reply's "number" equals XDLicence.Number.
 * SelectLicense makes two calls in order: it first builds LicenseBootData from the licence reply
 * through GetFromJObject, then adds key and work-date fields from the date-work reply.
 * UpdateLicense only sends data. PerformRequest builds the token and the form body that every call
 * shares.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using RalnoRa;
using RalnoRa.License;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Client for the licensing web service. Every call posts a form to WEB_SERVICE_URI plus the
    /// operation name and reads the reply as JSON. When MyXD.ValidateOnlineLicense is off, no
    /// request is sent. The address is the application setting "MyXDServiceUri" when it is set.
    /// </summary>
    internal class MyXDOldService
    {
        private static readonly String WEB_SERVICE_URI = ConfigurationManager.AppSettings["MyXDServiceUri"] ?? "https://licensing.example/";

        /// <summary>
        /// Fixed set of operation names. ToString gives the name that PerformRequest appends to the
        /// base address. The constructor is private and PerformRequest compares instances by
        /// reference, so only these static fields identify an operation.
        /// </summary>
        private sealed class OperationMethod
        {
            public static readonly OperationMethod SELECT_LICENCE = new OperationMethod("selectLicence");
            public static readonly OperationMethod UPDATE_LICENCE = new OperationMethod("updateLicence");
            public static readonly OperationMethod SELECT_DATEWORK = new OperationMethod("selectXDDateWork");
            public static readonly OperationMethod UPDATE_MYXDPASSWORD = new OperationMethod("updateMyXDPAssword");
            public static readonly OperationMethod UPDATE_MOBILESYNC = new OperationMethod("updateMobileSync");
            public static readonly OperationMethod UPDATE_USEDMODULES = new OperationMethod("updateUsedModules");
            public static readonly OperationMethod SELECT_VERIFICATIONCODE = new OperationMethod("selectVerificationCode");

            readonly string method;

            OperationMethod(String name)
            {
                method = name;
            }

            public override String ToString()
            {
                return method;
            }
        }

        internal LicenseBootData SelectLicense()
        {
            LicenseBootData bootData;
            // Replace removes every '[' and ']' anywhere in the text, not only the outer pair, so
            // a reply like [{"boot_001":"1"}] parses as one object.
            JObject jResponse = JObject.Parse(PerformRequest(OperationMethod.SELECT_LICENCE).Replace("[", "").Replace("]", ""));
            // GetFromJObject returns null when the reply carries a "success" key, and otherwise
            // returns a filled LicenseBootData.
            bootData = GetFromJObject(jResponse);

            jResponse = JObject.Parse(PerformRequest(OperationMethod.SELECT_DATEWORK).Replace("[", "").Replace("]", ""));
            
            // The key and date fields are applied only when the number matches this licence and
            // data_work is not the literal 0000-00-00 00:00:00. Otherwise bootData keeps what
            // GetFromJObject set.
            if (jResponse["number"].ToString().Replace("\"", "") == XDLicence.Number && jResponse["data_work"].ToString().Replace("\"", "") != "0000-00-00 00:00:00")
            {
                // The number is split on '.': part 0 becomes CountryKey and part 1 becomes KeyId.
                // For example, "AB.1234" gives CountryKey "AB" and KeyId "1234".
                bootData.KeyId = jResponse["number"].ToString().Split('.')[1];
                bootData.CountryKey = jResponse["number"].ToString().Split('.')[0];
                bootData.XDDateWork = Convert.ToDateTime(jResponse["data_work"].ToString().Replace("\"", ""));
            }
            return bootData;
        }

        internal void UpdateLicense()
        {
            // The version is a fixed decimal formatted with the current culture, and the access
            // time uses the yyyy-MM-dd HH:mm:ss pattern. external_app is empty when there is no
            // terminal configuration.
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "number", XDLicence.Number },
                { "program_version", 2.429m.ToString() },
                { "program_last_access_date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                { "program_last_errorlog", "" },
                { "program_database_type", IniFile.DbType.ToString() },
                { "os_version", Platform.SOStringVersion },
                { "external_app", IniFile.TerminalConfiguration != null ? IniFile.TerminalConfiguration.ExternalExe : "" }
            };
            // The reply is not read.
            PerformRequest(OperationMethod.UPDATE_LICENCE, parameters);
        }

        internal string GetVerificationCode()
        {
            string verificationCode = "";
            JObject jResponse = JObject.Parse(PerformRequest(OperationMethod.SELECT_VERIFICATIONCODE).Replace("[", "").Replace("]", ""));
            // Yields LastVerificationCode with its quotes stripped only when the number matches
            // and the code is not blank. Otherwise the method returns the empty string it started
            // with.
            if (jResponse["number"].ToString().Replace("\"", "") == XDLicence.Number && !string.IsNullOrWhiteSpace(jResponse["LastVerificationCode"].ToString()))
            {
                verificationCode = jResponse["LastVerificationCode"].ToString().Replace("\"", "");
            }
            return verificationCode;
        }

        internal DateTime GetDateWork()
        {
            // Starts from the locally known date, so a missing key, another licence number or the
            // zero date leaves it unchanged.
            DateTime dateWork = XDLicence.DateWork;
            JObject jResponse = JObject.Parse(PerformRequest(OperationMethod.SELECT_DATEWORK).Replace("[", "").Replace("]", ""));

            // Unlike SelectLicense, this checks that both keys exist before indexing them.
            if (jResponse.TryGetValue("number", out _) && jResponse.TryGetValue("data_work", out _) && jResponse["number"].ToString().Replace("\"", "") == XDLicence.Number && jResponse["data_work"].ToString().Replace("\"", "") != "0000-00-00 00:00:00")
            {
                dateWork = Convert.ToDateTime(jResponse["data_work"].ToString().Replace("\"", ""));
            }
            return dateWork;
        }


        private String PerformRequest(OperationMethod method, Dictionary<String, String> licenseDetails = null)
        {
            String response = "";

            if (!MyXD.ValidateOnlineLicense)
            {
                return null;
            }

            // An update without details returns the empty response before any connection is made.
            if (method == OperationMethod.UPDATE_LICENCE && licenseDetails == null)
            {
                return response;
            }

            // The address is the base address followed by the operation name, for example the base
            // followed by "selectLicence".
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(WEB_SERVICE_URI + method);

            UTF8Encoding encoding = new UTF8Encoding();

            // Every request carries a token: the hash of the licence number joined with a fixed
            // string, of type Hash.HashType.MD5UTF8.
            String parametros = String.Format("token={0}",
            Hash.GetHash(XDLicence.Number + "<TOKEN_SALT>", Hash.HashType.MD5UTF8));

            // Only these four update operations append their details as key=value pairs. Read
            // operations send the token alone.
            if (method == OperationMethod.UPDATE_LICENCE || method == OperationMethod.UPDATE_MYXDPASSWORD || method == OperationMethod.UPDATE_MOBILESYNC || method == OperationMethod.UPDATE_USEDMODULES)
            {
                foreach (KeyValuePair<String, String> kvp in licenseDetails)
                {
                    parametros = parametros + "&" + kvp.Key + "=" + kvp.Value;
                }
            }

            byte[] parametrosBytes = encoding.GetBytes(parametros);
            webRequest.Method = "POST";
            webRequest.ContentType = "application/x-www-form-urlencoded";
            webRequest.ContentLength = parametrosBytes.Length;
            // 600000 ms, which is 10 minutes, before the request gives up.
            webRequest.Timeout = 600000;

            // The body must be written and its stream closed before GetResponse is called.
            using (Stream postStream = webRequest.GetRequestStream())
            {
                postStream.Write(parametrosBytes, 0, parametrosBytes.Length);
            }

            using (Stream responseStream = ((HttpWebResponse)webRequest.GetResponse()).GetResponseStream())
            using (StreamReader readerr = new StreamReader(responseStream))
            {
                response = readerr.ReadToEnd();
            }



            return response;
        }

        private LicenseBootData GetFromJObject(JObject jResponse)
        {
            LicenseBootData licBootVal = null;

            if (jResponse["success"] != null)
            {
                return licBootVal; //when success is not null, the service call returned an error
            }

            // Each boot field is set only when it is present and parses as an integer. Absent or
            // non-numeric fields keep LicenseBootData's defaults.
            licBootVal = new LicenseBootData();

            if (jResponse["boot_001"] != null && Int32.TryParse((String)jResponse["boot_001"], out int boot_001))
            {
                licBootVal.Boot001 = boot_001;
            }

            if (jResponse["boot_002"] != null && Int32.TryParse((String)jResponse["boot_002"], out int boot_002))
            {
                licBootVal.Boot002 = boot_002;
                // The message is read only when boot_002 parses.
                licBootVal.Boot002Message = (String)jResponse["boot_002_message"];
            }

            if (jResponse["boot_003"] != null && Int32.TryParse((String)jResponse["boot_003"], out int boot_003))
            {
                licBootVal.Boot003 = boot_003;
            }

            if (jResponse["boot_004"] != null && Int32.TryParse((String)jResponse["boot_004"], out int boot_004))
            {
                licBootVal.Boot004 = boot_004;
            }

            if (jResponse.ToString().Contains("licpartnerblock") && jResponse["licpartnerblock"] != null && Int32.TryParse((String)jResponse["licpartnerblock"], out int licPartnerBlock))
            {
                // Only the value 1 means blocked; any other integer gives false.
                licBootVal.LicPartnerBlock = licPartnerBlock == 1;
                // The date is parsed with the current culture and read as UTC. An unparsable date
                // leaves LicPartnerBlockDate unset.
                if (DateTime.TryParse(jResponse["licpartnerblockdate"].ToString().Replace("\"", ""), System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out DateTime licPartnerDate))
                {
                    licBootVal.LicPartnerBlockDate = licPartnerDate;
                }
            }

            return licBootVal;
        }

    }
}
