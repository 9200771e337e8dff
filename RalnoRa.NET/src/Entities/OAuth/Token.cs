/*
 * Carries an OAuth token response deserialized with Json.NET. The JsonProperty attributes map the
 * snake_case JSON names onto PascalCase properties, each backed by a plain private field.
 */
using Newtonsoft.Json;

namespace RalnoRa.Entities.OAuth
{
   public class Token
    {
        private string access_token;
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get { return access_token; } set { access_token = value; } }
        private string token_type;
        [JsonProperty(PropertyName = "token_type")]
        public string TokenType { get { return token_type; } set { token_type = value; } }
        /// <summary>
        /// OAuth gives this lifetime in seconds. If the JSON has no such field, it stays at the
        /// default 0.
        /// </summary>
        private int expires_in;
        [JsonProperty(PropertyName = "expires_in")]
        public int ExpiresIn { get { return expires_in; } set { expires_in = value; } }

        private string scope;
        [JsonProperty(PropertyName = "scope")]
        public string Scope { get { return scope; } set { scope = value; } }

    
    }
}
