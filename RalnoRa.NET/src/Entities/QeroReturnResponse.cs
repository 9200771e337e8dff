using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    /// <summary>
    /// The loyalty service's answer to a return movement; a reply carrying external_return_id is
    /// a return it accepted.
    /// </summary>
    public class QeroReturnResponse
    {
        [JsonProperty("external_return_id")]
        public string ExternalReturnId { get; set; }
    }
}
