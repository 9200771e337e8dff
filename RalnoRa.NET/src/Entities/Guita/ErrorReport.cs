/*
 * Error body from the payment service, read from JSON fields named code and message.
 */
using Newtonsoft.Json;

namespace RalnoRa.Entities.Guita
{
    // ReSharper disable UnusedAutoPropertyAccessor.Global
    // ReSharper disable ClassNeverInstantiated.Global
    public class ErrorReport
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
