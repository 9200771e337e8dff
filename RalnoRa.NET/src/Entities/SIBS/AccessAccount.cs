/*
 * Describes the JSON reply to an account access call for Newtonsoft.Json. An outer envelope holds
 * a success flag, a message, a status code and a report list, and wraps a Data object. Data
 * carries its own success flag and message, a token and the User record.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalnoRa.Entities.SIBS
{
    public class AccessAccount
    {
        public Boolean Success { get; set; }
        public String Message { get; set; }

        /// <summary>
        /// Only members marked with JsonProperty get an explicit wire name; Success and Message are
        /// matched by their property names.
        /// </summary>
        [JsonProperty("data")]
        public Data Data { get; set; }

        [JsonProperty("statusCode")]
        public Int32 StatusCode { get; set; }

        [JsonProperty("report")]
        public List<object> Report { get; set; }
    }

    public class Data
    {
        [JsonProperty("isSuccess")]
        public Boolean IsSuccess { get; set; }

        [JsonProperty("message")]
        public String Message { get; set; }

        [JsonProperty("token")]
        public String Token { get; set; }

        [JsonProperty("user")]
        public User User { get; set; }
    }

    public class User
    {
        [JsonProperty("rowKey")]
        public String RowKey { get; set; }

        [JsonProperty("userName")]
        public String UserName { get; set; }

        /// <summary>
        /// The wire key here is the capitalised "Vat", unlike the camel-case keys used by the other
        /// members.
        /// </summary>
        [JsonProperty("Vat")]
        public String Vat { get; set; }

        [JsonProperty("password")]
        public String Password { get; set; }

        [JsonProperty("webhookUserId")]
        public String WebhookUserId { get; set; }
    }
}
