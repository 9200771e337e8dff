/*
 * Models a license as a flat JSON object of strings for Newtonsoft.Json, so dates, counts and
 * flags are carried as text and any parsing is left to callers. Newtonsoft writes the properties
 * in declaration order, so moving one changes the serialized text.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;


namespace RalnoRa.License
{
    public class JsonLicense
    {
        public string Number { get; set; }
        public string CreationDate { get; set; }
        /// <summary>
        /// With NullValueHandling.Ignore a null Product is left out of the output entirely, whereas
        /// properties without this attribute, such as Number, are written as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Product { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string XDProgram { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string XDProgramLine { get; set; }
        public string XDDateWork { get; set; }
        public string XDActiveProtectionDate { get; set; }
        public string XDActiveProtectionType { get; set; }
        /// <summary>
        /// Numeric limits are stored as strings, so no range check happens during deserialization.
        /// </summary>
        public string MaxTerminalNumber { get; set; }
        public string MaxTableNumber { get; set; }
        public string ClientComercialName { get; set; }
        public string ClientFiscalName { get; set; }
        public string ClientAddress { get; set; }
        public string ClientPostalCode { get; set; }
        public string ClientCity { get; set; }
        public string ClientState { get; set; }
        public string ClientCountryCode { get; set; }
        public string ClientVat { get; set; }
        public string ClientPhoneNumber { get; set; }
        public string ClientEmail { get; set; }
        public string Modules { get; set; }
        public string IsDemo { get; set; }
        public string AgentKeyId { get; set; }
        public string AgentName { get; set; }
        public string SubAgentKeyId { get; set; }
        public string SubAgentName { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string BusinessModel { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Revision { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string RevisionDate { get; set; }
        public string XDLicenseVersion { get; set; }
        public string VersionKey { get; set; }
        public string Signature { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ParentLicenseNumber { get; set; }

        /// <summary>
        /// Boot004 is a string here, unlike the numeric Boot004 in ApplicationInfo and
        /// LicenseBootData, and like the other optional keys it is omitted when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Boot004 { get; set; }
    }
}
