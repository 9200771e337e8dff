/*
 * Talks to a remote document service over REST. GetToken trades a username and password for a
 * bearer token, PostDocumentRequest submits an XML document and returns the id of the request, and
 * GetRequestStatus checks that id. The two later calls need the token from GetToken. Each call
 * builds a new RestClient on _baseUrl, which the constructor sets and SetSandboxMode switches to
 * the testing address. Results come back in FunctionResponse with Success and error text, except
 * GetToken, which returns null on any non-OK status.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using JWT.Algorithms;
using JWT.Builder;
using Newtonsoft.Json;
using RalnoRa.Entities;
using RestSharp;

namespace RalnoRa.Service.Jallanor {
    public class JallanorClient {
        private string _baseUrl;
        private const string TokenUrl = @"Account/token";
        /// <summary>
        /// The {country}, {type} and {dryRun} placeholders are filled as URL segments in
        /// PostDocumentRequest.
        /// </summary>
        private const string PostDocumentRequestUrl = @"/async/plain/ProcessDocument/country/{country}/{type}/{dryRun}";
        private const string CheckDocumentRequestStatusUrl = @"/AsyncProcessesMonitor/processDocument/result/{id}";

        public JallanorClient() {
            _baseUrl = JallanorUrlFactory.MakeBaseUrl();
        }

        /// <summary>
        /// Only calls made after this use the testing address; nothing switches the instance back.
        /// </summary>
        public void SetSandboxMode() {
            _baseUrl = JallanorUrlFactory.MakeBaseUrl(true);
        }


        public string GetToken(string username, string password) {

            var client = new RestClient {
                BaseUrl = new Uri(_baseUrl),
            };

            var req = new RestRequest() {
                RequestFormat = DataFormat.Json,
                Method = Method.POST,
                Resource = TokenUrl,
            };

            req.AddJsonBody(new {
                username = username,
                password = password,
            });

            var response = client.Execute<JallanorResponse>(req);

            if (response.StatusCode != System.Net.HttpStatusCode.OK) {
                return null;
            }

            // The token is read from the Data field of the parsed body.
            return response.Data.Data;
        }


        public FunctionResponse<Guid> PostDocumentRequest(string token, string countryCode, DocumentType docType, string xmlContent) {

            var client = new RestClient {
                BaseUrl = new Uri(_baseUrl),
            };

            var req = new RestRequest() {
                RequestFormat = DataFormat.Xml,
                Method = Method.POST,
                Resource = PostDocumentRequestUrl,
            };

            req.AddHeader("Authorization", "Bearer " + token);

            req.AddParameter("country", countryCode, ParameterType.UrlSegment);
            req.AddParameter("type", DocumentTypeConversion.GetServiceDocType(docType), ParameterType.UrlSegment);
            // dryRun is true whenever a debugger is attached, the same condition that makes
            // JallanorUrlFactory pick the testing address.
            req.AddParameter("dryRun", System.Diagnostics.Debugger.IsAttached, ParameterType.UrlSegment);
            // The XML text is sent unchanged as the body, with content type application/xml.
            req.AddParameter("application/xml", xmlContent, ParameterType.RequestBody);

            var response = client.Execute<JallanorResponse>(req);

            var funcResp = new FunctionResponse<Guid>();
            if (response.StatusCode == System.Net.HttpStatusCode.OK) {
                if (response.Data.IsValid) {
                    Guid parsedGuid = Guid.Empty;
                    // If Data is not a GUID, TryParse leaves Guid.Empty and the result still
                    // reports Success.
                    Guid.TryParse(response.Data.Data, out parsedGuid);
                    funcResp.ResponseData = parsedGuid;
                    funcResp.Success = true;
                } else {
                    funcResp.Success = false;
                    foreach (var err in response.Data.Errors) {
                        // Each service error becomes one line of text, and a null Values list
                        // prints as an empty list.
                        funcResp.AppendError($"Error code: {err.Code}. Field: {err.Field}. Values: {string.Join(", ", err.Values ?? new List<string>())}");
                    }
                }
            } else {
                funcResp.Success = false;
                // For non-OK statuses the RestSharp exception is attached in place of service
                // error details.
                funcResp.AppendError(response.ErrorException);
            }

            return funcResp;
        }


        public FunctionResponse<DocumentProcessingStatus> GetRequestStatus(string token, Guid requestId) {

            var client = new RestClient {
                BaseUrl = new Uri(_baseUrl),
            };

            var req = new RestRequest() {
                RequestFormat = DataFormat.Json,
                Method = Method.GET,
                Resource = CheckDocumentRequestStatusUrl,
            };

            req.AddHeader("Authorization", "Bearer " + token);

            req.AddParameter("id", requestId.ToString(), ParameterType.UrlSegment);

            // The untyped Execute is used because the status is found by searching the raw body
            // text, not by parsing it.
            var response = client.Execute(req);

            var funcResp = new FunctionResponse<DocumentProcessingStatus>();
            if (response.StatusCode == System.Net.HttpStatusCode.OK) {
                if (!string.IsNullOrWhiteSpace(response.Content)) {
                    funcResp.Success = true;
                    // Any body containing "FINISHED" counts as Finished, and any other non-empty
                    // body is reported as Error, with Success still true.
                    if (response.Content.Contains("FINISHED")) {
                        funcResp.ResponseData = DocumentProcessingStatus.Finished;
                    } else {
                        funcResp.ResponseData = DocumentProcessingStatus.Error;
                    }
                } else {
                    funcResp.Success = false;
                    // An OK status with an empty body is a failure, and the message joins the
                    // empty content with RestSharp's error message.
                    funcResp.AppendError("Error: " + response.Content + "; " + response.ErrorMessage);
                }
            } else {
                funcResp.Success = false;
                funcResp.AppendError(response.ErrorException);
            }

            return funcResp;
        }
    }
}
