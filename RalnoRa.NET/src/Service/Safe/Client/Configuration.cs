using System.Collections.Generic;

namespace RalnoRa.Service.Safe.Client
{
    /// <summary>
    /// The settings of one API accessor (IApiAccessor.Configuration): base path, credentials,
    /// API keys with their prefixes, default headers, timeout and user agent.
    /// </summary>
    public class Configuration : IReadableConfiguration
    {
        public Configuration()
        {
            ApiKey = new Dictionary<string, string>();
            ApiKeyPrefix = new Dictionary<string, string>();
            DefaultHeader = new Dictionary<string, string>();
            DateTimeFormat = "o";
            Timeout = 100000;
        }

        public string AccessToken { get; set; }

        public IDictionary<string, string> ApiKey { get; set; }

        public IDictionary<string, string> ApiKeyPrefix { get; set; }

        public string BasePath { get; set; }

        public string DateTimeFormat { get; set; }

        public IDictionary<string, string> DefaultHeader { get; set; }

        public string TempFolderPath { get; set; }

        /// <summary>
        /// In milliseconds.
        /// </summary>
        public int Timeout { get; set; }

        public string UserAgent { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// The API key of the identifier, preceded by its prefix and a space when a prefix is set;
        /// null when there is no key for it.
        /// </summary>
        public string GetApiKeyWithPrefix(string apiKeyIdentifier)
        {
            if (!ApiKey.TryGetValue(apiKeyIdentifier, out string apiKeyValue))
                return null;

            if (ApiKeyPrefix.TryGetValue(apiKeyIdentifier, out string apiKeyPrefix) && !string.IsNullOrEmpty(apiKeyPrefix))
                return apiKeyPrefix + " " + apiKeyValue;

            return apiKeyValue;
        }
    }
}
