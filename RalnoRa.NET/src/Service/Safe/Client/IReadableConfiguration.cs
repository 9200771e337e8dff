/*
 * Read-only view of client settings: ApiKey and ApiKeyPrefix are dictionaries keyed by identifier,
 * GetApiKeyWithPrefix looks up by such an identifier, and Timeout is an int.
 */
using System.Collections.Generic;

namespace RalnoRa.Service.Safe.Client
{
    public interface IReadableConfiguration
    {
        string AccessToken { get; }

        IDictionary<string, string> ApiKey { get; }

        IDictionary<string, string> ApiKeyPrefix { get; }

        string BasePath { get; }

        string DateTimeFormat { get; }

        IDictionary<string, string> DefaultHeader { get; }

        string TempFolderPath { get; }

        int Timeout { get; }

        string UserAgent { get; }

        string Username { get; }

        string Password { get; }

        string GetApiKeyWithPrefix(string apiKeyIdentifier);
    }
}
