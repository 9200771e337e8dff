/*
 * Maps a JSON settings object to typed values with Newtonsoft.Json. ClientId must parse as a GUID,
 * while the terminal id, token, entity and secret key stay strings.
 */
using System;
using Newtonsoft.Json;

namespace RalnoRa.Entities.SIBS
{
    public class SIBSSettings
    {
        [JsonProperty("clientId")]
        public Guid ClientId { get; set; }

        [JsonProperty("terminalId")]
        public string TerminalId { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("entity")]
        public string Entity { get; set; }

        [JsonProperty("secretKey")]
        public string SecretKey { get; set; }
    }
}
