/*
 * Sends JSON requests to the SIBS payment service through RestSharp. Each public method builds a
 * new client from the base URL plus the endpoint in the options. It then adds any headers and the
 * JSON body, executes the request, and turns a failed response into an exception. The three public
 * methods differ only in how they treat the status code and how they produce their result. Error
 * text comes from HandleErrorResponse, or from a generic message when the body is empty.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using RalnoRa.Entities.SIBS;
using RalnoRa.Utils;

namespace RalnoRa.Business.SIBS
{
    public class SIBSPaymentAPI
    {
        /// <summary>
        /// The base URL is fixed once per instance by the test-mode flag. An app setting overrides
        /// the built-in default. Endpoints are appended with no separator, so an endpoint such as
        /// "/payments" yields ".../api/payments".
        /// </summary>
        private readonly string baseUrl = GlobalVars.SpecialSettings.SIBSTestMode? ConfigurationManager.AppSettings["SIBSTestServiceUri"] ?? "https://spg-test.example/api" : ConfigurationManager.AppSettings["SIBSServiceUri"] ?? "https://spg.example/api";

        public async Task<T> ExecuteRequestAsync<T>(SIBSRequestOptions options, System.Collections.Generic.Dictionary<string, string> headers = null)
        {
            var request = new RestRequest(options.Method);
            var client = new RestClient(new Uri(baseUrl + options.EndPoint));
            PrepareRequestHeaders(request, headers);
            PrepareRequestData(request, options.Data);
            var response = await client.ExecuteAsync<T>(request);
            // HandleErrorResponse always throws, so the return below is reached only for
            // successful responses.
            if (!response.IsSuccessful)
            {
                if (!string.IsNullOrEmpty(response.Content))
                {
                    HandleErrorResponse(response.Content);
                }
                else
                {
                    throw new Exception("Error executing request");
                }
            }

            return response.Data;
        }

        /// <summary>
        /// T only shapes RestSharp's typed parse. The value returned is always a TransactionList
        /// read again from the raw response content.
        /// </summary>
        public async Task<TransactionList> ExecuteRequestContentAsync<T>(SIBSRequestOptions options, System.Collections.Generic.Dictionary<string, string> headers = null)
        {
            var request = new RestRequest(options.Method);
            var client = new RestClient(new Uri(baseUrl + options.EndPoint));
            PrepareRequestHeaders(request, headers);
            PrepareRequestData(request, options.Data);
            var response = await client.ExecuteAsync<T>(request);
            if (!response.IsSuccessful)
            {
                if (!string.IsNullOrEmpty(response.Content))
                {
                    HandleErrorResponse(response.Content);
                }
                else
                {
                    throw new Exception("Error executing request");
                }
            }
            
            return JsonConvert.DeserializeObject<TransactionList>(response.Content);
        }

        public async Task<T> ExecuteDeletePaymentAsync<T>(SIBSRequestOptions options, System.Collections.Generic.Dictionary<string, string> headers = null)
        {
            var request = new RestRequest(options.Method);
            var client = new RestClient(new Uri(baseUrl + options.EndPoint));
            PrepareRequestHeaders(request, headers);
            PrepareRequestData(request, options.Data);
            var response = await client.ExecuteAsync<T>(request);
            // A 404 is not treated as an error here. It falls through and returns whatever
            // RestSharp placed in Data.
            if (!response.IsSuccessful && response.StatusCode != System.Net.HttpStatusCode.OK && response.StatusCode != System.Net.HttpStatusCode.NotFound)
            {
                if (!string.IsNullOrEmpty(response.Content))
                {
                    HandleErrorResponse(response.Content);
                }
                else
                {
                    throw new Exception("Error executing request");
                }
            }

            return response.Data;
        }



        private void PrepareRequestHeaders(RestRequest request, System.Collections.Generic.Dictionary<string, string> headers)
        {
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    request.AddHeader(header.Key, header.Value);
                }
            }
        }

        /// <summary>
        /// A null data object sends the request with no body.
        /// </summary>
        private void PrepareRequestData(RestRequest request, object data)
        {
            if (data != null)
            {
                request.AddJsonBody(data);
            }
        }

        /// <summary>
        /// This method always throws. When the body parses and has report messages, each message is
        /// prefixed with a newline: reports "A" and "B" give "\nA\nB". Otherwise the raw content
        /// becomes the message.
        /// </summary>
        private void HandleErrorResponse(string content)
        {
            try
            {
                var errors = JsonConvert.DeserializeObject<ErrorResponse>(content)?.Report?.Select(report => report.Message);
                var errorText = "";
                if (errors != null && errors.Any())
                {

                    foreach (var error in errors)
                    {
                        errorText += Environment.NewLine + error;
                    }
                    throw new Exception(errorText);
                }
                throw new Exception(content);
            }
            catch (JsonException)
            {
                throw new Exception(content);
            }
        }
    }
}
