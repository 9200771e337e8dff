using System;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using RalnoRa.Entities.Guita;

namespace RalnoRa.Business.Guita
{
    /// <summary>
    /// Sends a request to the wallet payment service and reads its JSON reply. The service address
    /// is the application setting "GuitaServiceUri" (the code names none; its default is a
    /// placeholder).
    /// </summary>
    public class GuitaPaymentAPI
    {
        private readonly string baseUrl = ConfigurationManager.AppSettings["GuitaServiceUri"] ?? "https://guita.example/api";

        /// <summary>
        /// A reply that is not a success throws, with the service's error messages when the body
        /// holds them and with the body itself otherwise.
        /// </summary>
        public async Task<T> ExecuteRequestAsync<T>(RequestOptions options, System.Collections.Generic.Dictionary<string, string> headers = null)
        {
            var request = new RestRequest(options.Method);
            var client = new RestClient(new Uri(baseUrl + options.EndPoint));
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    request.AddHeader(header.Key, header.Value);
                }
            }
            if (options.Data != null && options.Method != Method.GET)
            {
                // Written by Json.NET: the bodies' wire names are its JsonProperty names ("parent_transaction_id").
                request.AddParameter("application/json", JsonConvert.SerializeObject(options.Data), ParameterType.RequestBody);
            }

            var response = await client.ExecuteAsync<T>(request);
            if (!response.IsSuccessful)
            {
                if (string.IsNullOrEmpty(response.Content))
                    throw new Exception(response.ErrorMessage ?? "Error executing request");

                HandleErrorResponse(response.Content);
            }

            return JsonConvert.DeserializeObject<T>(response.Content);
        }

        private void HandleErrorResponse(string content)
        {
            string message;
            try
            {
                var token = Newtonsoft.Json.Linq.JToken.Parse(content);
                var errors = token.Type == Newtonsoft.Json.Linq.JTokenType.Array
                    ? token.ToObject<ErrorReport[]>()
                    : new[] { token.ToObject<ErrorReport>() };
                message = string.Join(Environment.NewLine, errors.Where(e => e != null && !string.IsNullOrEmpty(e.Message)).Select(e => e.Message));
            }
            catch (JsonException)
            {
                message = null;
            }
            throw new Exception(string.IsNullOrEmpty(message) ? content : message);
        }
    }
}
