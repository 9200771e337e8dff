/*
 * Wraps the Qero HTTP JSON service: each public method builds a relative path and a JSON body,
 * attaches an APIKEY header and sends it through the private Get, Post or Put helpers. Those
 * helpers prefix the request with Endpoint, which is read from GlobalVars.GlobalQeroSettings on
 * every call. They return a RequestResponse for a non-error status, and log and rethrow otherwise.
 * Callers accept only status 200, deserialize the body with Newtonsoft.Json and otherwise raise
 * QeroCommunicationException. Movement and manual points calls first store the failed request body
 * and error as a QeroContingency through a provider that is created on first use.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Cache;
using System.IO;
using RalnoRa.Utils;
using RalnoRa.Entities;
using RalnoRa.Data;
using System.Net;

namespace RalnoRa.Business
{
    /// <summary>
    /// Holds no state of its own besides the lazy contingency provider, so keys, address and store
    /// name always come from the current global Qero settings.
    /// </summary>
    public class QeroCommunication
    {
        #region Properties

        // The service's address when the Qero settings name none: the application setting "QeroServiceUri" when it is set.
        private static readonly string DEFAULT_ENDPOINT = System.Configuration.ConfigurationManager.AppSettings["QeroServiceUri"] ?? "https://public-api-qero-saas.e-goi.com/v1/";
        /// <summary>
        /// Key sent as APIKEY on every subscriber, movement and hold call; it is read again on each
        /// access, so a settings change applies to the next request.
        /// </summary>
        private string ClientAPIKey => GlobalVars.GlobalQeroSettings.QeroApiKey;
        /// <summary>
        /// Key used in the shown code only by GetTokenGoSite, in place of ClientAPIKey.
        /// </summary>
        private string ExternalAPIKey => GlobalVars.GlobalQeroSettings.ExternalApiKey;
        /// <summary>
        /// Ensures the base address ends with "/" so that relative paths such as "client?" append
        /// cleanly. For example "api/v1" becomes "api/v1/", while "api/v1/" is kept as is. A null,
        /// empty or whitespace-only ApiUrl falls back to DEFAULT_ENDPOINT.
        /// </summary>
        private string Endpoint
        {
            get
            {
                if (String.IsNullOrWhiteSpace(GlobalVars.GlobalQeroSettings.ApiUrl))
                    return DEFAULT_ENDPOINT;

                if (GlobalVars.GlobalQeroSettings.ApiUrl.EndsWith("/"))
                    return GlobalVars.GlobalQeroSettings.ApiUrl;
                else
                    return GlobalVars.GlobalQeroSettings.ApiUrl + "/";
            }
        }
        /// <summary>
        /// Creates the provider only on the first SaveContingency call on this instance, so calls
        /// that never fail never build one.
        /// </summary>
        private readonly Lazy<QeroContingencyProvider> _contingencyProvider = new Lazy<QeroContingencyProvider>(() => new QeroContingencyProvider());



        #endregion

        #region Constructor

        public QeroCommunication()
        {
        }

        #endregion

        #region Company Methods

        /// <summary>
        /// Posts the serialized client to "company" with a 60-second timeout and no APIKEY header,
        /// because none is passed to Post. Any status other than 200 raises
        /// QeroCommunicationException.
        /// </summary>
        public QeroClient CreateClient(QeroCreateClient client)
        {
            QeroClient clientResponse;

            var data = JsonConvert.SerializeObject(client);

            var response = Post("company", data, null, 60000);

            if (response == null)
                throw new QeroCommunicationException("Can not obtain response from server!");

            if (response.ResponseCode == 200)
                clientResponse = JsonConvert.DeserializeObject<QeroClient>(response.Response);
            else
                throw new QeroCommunicationException(response.ErrorDescription);

            return clientResponse;
        }

        /// <summary>
        /// Authenticates with the key carried in data rather than the global ClientAPIKey, and
        /// sends a body whose only property is store_name.
        /// </summary>
        public bool CreateStore(QeroCompany data)
        {
            var endpoint = "store";
            var jObject = JObject.FromObject(new { store_name = data.StoreName });

            WebHeaderCollection headers = new WebHeaderCollection { { "APIKEY", data.QeroApiKey } };

            var response = Post(endpoint, jObject.ToJson(), headers, 60000);

            if (response == null)
                throw new QeroCommunicationException("Can not obtain response from server!");

            // A non-200 status is reported as code and description, for example "404 - Not Found".
            if (response.ResponseCode == 200)
                return true;
            else
                throw new QeroCommunicationException($"{response.ResponseCode} - {response.ErrorDescription}");
        }

        /// <summary>
        /// Sends a PUT to the store's own path, for example storeId 7 gives "store/7", with the
        /// same store_name body and per-company key as CreateStore.
        /// </summary>
        public bool ChangeStoreName(QeroCompany data, int storeId)
        {
            var endpoint = $"store/{storeId}";
            var jObject = JObject.FromObject(new { store_name = data.StoreName });

            WebHeaderCollection headers = new WebHeaderCollection { { "APIKEY", data.QeroApiKey } };

            var response = Put(endpoint, jObject.ToJson(), headers, 60000);

            if (response == null)
                throw new QeroCommunicationException("Can not obtain response from server!");

            if (response.ResponseCode == 200)
                return true;
            else
                throw new QeroCommunicationException(response.ResponseCode + " - " + response.ErrorDescription);
        }

        #endregion

        #region Customer Methods

        /// <summary>
        /// Posts the serialized subscriber data to "client" with a 20-second timeout and returns
        /// the deserialized reply.
        /// </summary>
        public QeroSubscriber CreateSubscriber(QeroCreateSubscriber createSubscriber)
        {
            QeroSubscriber subscriberResponse;
            var data = JsonConvert.SerializeObject(createSubscriber);
            WebHeaderCollection headers = new WebHeaderCollection { { "APIKEY", ClientAPIKey } };


            var response = Post("client", data, headers, 20000);

            if (response == null)
                throw new QeroCommunicationException("Can not obtain response from server!");

            if (response.ResponseCode == 200)
                subscriberResponse = JsonConvert.DeserializeObject<QeroSubscriber>(response.Response);
            else
                throw new QeroCommunicationException(response.ErrorDescription);

            return subscriberResponse;
        }

        /// <summary>
        /// Each non-empty argument becomes one query parameter, joined with "&amp;". For example,
        /// mobile "912" and email "a@b" give "client?mobile=912&amp;email=a%40b". With all three
        /// empty the request is just "client?".
        /// </summary>
        public QeroSubscriber GetSubscriber(string secondaryId, string email, string terciaryId)
        {
            QeroSubscriber subscriberResponse;
            var endpoint = "client?";
            var queryList = new List<string>();

            // The secondaryId argument is sent under the query name "mobile" and terciaryId under
            // "terciary_id". Each value is escaped with Uri.EscapeDataString.
            if (!String.IsNullOrEmpty(secondaryId))
                queryList.Add("mobile=" + Uri.EscapeDataString(secondaryId));

            if (!String.IsNullOrEmpty(email))
                queryList.Add("email=" + Uri.EscapeDataString(email));

            if (!String.IsNullOrEmpty(terciaryId))
                queryList.Add("terciary_id=" + Uri.EscapeDataString(terciaryId));

            endpoint = endpoint + String.Join("&", queryList.ToArray());

            WebHeaderCollection headers = new WebHeaderCollection { { "APIKEY", ClientAPIKey } };


            var response = Get(endpoint, headers, 20000);

            if (response == null)
                throw new QeroCommunicationException("Can not obtain response from server!");

            if (response.ResponseCode == 200)
                subscriberResponse = JsonConvert.DeserializeObject<QeroSubscriber>(response.Response);
            else
                throw new QeroCommunicationException(response.ErrorDescription);

            return subscriberResponse;
        }

        /// <summary>
        /// Looks a subscriber up by exactly one criterion, passing empty strings for the other two.
        /// An option outside the three handled values returns null without sending any request.
        /// </summary>
        public QeroSubscriber GetSubscriber(string data, QeroGetSubscriberEnum option)
        {
            switch (option)
            {

                case QeroGetSubscriberEnum.SecondaryId:
                    return GetSubscriber(data, "", "");

                case QeroGetSubscriberEnum.Email:
                    return GetSubscriber("", data, "");

                case QeroGetSubscriberEnum.TerciaryId:
                    return GetSubscriber("", "", data);
            }
            return null;
        }

        /// <summary>
        /// Builds the path by plain concatenation, without escaping; for example secondaryId "912"
        /// gives "client/tele-912/balance". A null or non-200 reply raises
        /// QeroCommunicationException before anything is deserialized.
        /// </summary>
        public QeroSubscriberBalance GetSubscriberBalance(string secondaryId)
        {
            var endpoint = "client/tele-" + secondaryId + "/balance";

            WebHeaderCollection headers = new WebHeaderCollection { { "APIKEY", ClientAPIKey } };


            var response = Get(endpoint, headers, 20000);

            if (response == null || response.ResponseCode != 200)
                throw new QeroCommunicationException(response?.ErrorDescription ?? "Can not obtain response from server!");

            return JsonConvert.DeserializeObject<QeroSubscriberBalance>(response.Response);
        }

        /// <summary>
        /// Posts a movement for the subscriber and returns the discounts reported for it. Failed
        /// attempts are stored through SaveContingency with type Buy, keyed by movement.OriginGuid.
        /// </summary>
        public QeroCampaignDiscounts InsertMovement(string secondaryId, QeroMovement movement, bool forContingency)
        {
            var data = JsonConvert.SerializeObject(movement);
            WebHeaderCollection headers = new WebHeaderCollection { { "APIKEY", ClientAPIKey } };

            RequestResponse response;
            try
            {
                response = Post($"client/tele-{secondaryId}/movement", data, headers, 20000);
            }
            catch (Exception ex)
            {
                // When forContingency is true, a request that throws is not recorded again. The
                // exception is still rethrown either way.
                if (!forContingency)
                {
                    SaveContingency(movement.OriginGuid, secondaryId, QeroMovementType.Buy, data, QeroErrorSource.Request, ex.Message);
                }

                throw;
            }

            // Unlike the catch above, a null or non-200 response is recorded whatever
            // forContingency is.
            if (response == null || response.ResponseCode != 200)
            {
                SaveContingency(movement.OriginGuid, secondaryId, QeroMovementType.Buy, data, QeroErrorSource.Request,
                    response?.ErrorDescription ?? "Can not obtain response from server!");

                throw new QeroCommunicationException(response?.ErrorDescription ?? "Can not obtain response from server!");
            }

            // A 200 body that is a JSON object with a property named "0" is treated as an error.
            // Its raw text becomes the exception message, and no contingency is saved for it.
            // JObject.Parse throws if the body is not a JSON object.
            var checkDataError = JObject.Parse(response.Response);
            if (checkDataError != null && checkDataError.TryGetValue("0", out JToken token))
            {
                throw new QeroCommunicationException(response.Response);
            }

            QeroCampaignDiscounts qeroResponse = JsonConvert.DeserializeObject<QeroCampaignDiscounts>(response.Response);
            // The subscriber id is not taken from the reply; it is copied from the argument.
            qeroResponse.SubscriberId = secondaryId;

            return qeroResponse;
        }

        /// <summary>
        /// Posts a return movement to the same path as InsertMovement. Success is judged by whether
        /// the reply contains the ExternalReturnId property.
        /// </summary>
        public QeroReturnResponse ReturnMovement(string secondaryId, QeroMovement movement, bool forContingency)
        {
            QeroReturnResponse responseType = null;
            string data = JsonConvert.SerializeObject(movement);
            WebHeaderCollection headers = new WebHeaderCollection { { "APIKEY", ClientAPIKey } };
            RequestResponse response = null;

            try
            {
                response = Post($"client/tele-{secondaryId}/movement", data, headers, 20000);
            }
            catch (Exception ex)
            {
                // Unlike InsertMovement, a request that throws is recorded as a contingency even
                // when forContingency is true.
                SaveContingency(movement.OriginGuid, secondaryId, QeroMovementType.Return, data, QeroErrorSource.Request, ex.Message);

                throw;
            }

            if (response == null || response.ResponseCode != 200)
            {
                SaveContingency(movement.OriginGuid, secondaryId, QeroMovementType.Return, data, QeroErrorSource.Request,
                    response?.ErrorDescription ?? "Can not obtain response from server!");

                throw new QeroCommunicationException(response?.ErrorDescription ?? "Can not obtain response from server!");
            }

            var propertyResults = JObject.Parse(response.Response);
            // Finds the JSON name of ExternalReturnId from its JsonPropertyAttribute, so renaming
            // that attribute changes what counts as a successful reply. A null result stops the
            // call with an exception.
            var nameProperty = Utils.Utils.GetPropertyAttribute<QeroReturnResponse, JsonPropertyAttribute>(t => t.ExternalReturnId);
            if (nameProperty == null)
                throw new QeroCommunicationException("Property 'ExternalReturnId' has no JsonPropertyAttribute annotation");

            if (propertyResults.TryGetValue(nameProperty.PropertyName, out var token))
            {
                // The whole reply object is mapped onto QeroReturnResponse, not just the id
                // property.
                responseType = propertyResults.ToObject<QeroReturnResponse>();
            }
            else
            {
                // When replaying for contingency, a reply without the id is accepted as an empty
                // QeroReturnResponse. Otherwise it is stored with error source Payload and the raw
                // body, then thrown.
                if (forContingency)
                {
                    responseType = new QeroReturnResponse();
                }
                else
                {
                    SaveContingency(movement.OriginGuid, secondaryId, QeroMovementType.Return, data, QeroErrorSource.Payload, response.Response);
                    throw new QeroCommunicationException("Server returned error: " + response.Response);
                }
            }

            return responseType;
        }

        /// <summary>
        /// Posts the movement to the hold path, for example "clients/transaction/hold/tele-912". It
        /// applies the same "0"-property error check as InsertMovement but saves no contingency on
        /// failure.
        /// </summary>
        public QeroCampaignDiscounts HoldMovement(string secondaryId, QeroMovement movement)
        {
            var data = JsonConvert.SerializeObject(movement);
            WebHeaderCollection headers = new WebHeaderCollection { { "APIKEY", ClientAPIKey } };


            var response = Post("clients/transaction/hold/tele-" + secondaryId, data, headers, 20000);

            if (response == null || response.ResponseCode != 200)
                throw new QeroCommunicationException(response?.ErrorDescription ?? "Can not obtain response from server!");

            var checkDataError = JObject.Parse(response.Response);
            if (checkDataError != null && checkDataError.TryGetValue("0", out JToken token))
            {
                throw new QeroCommunicationException(response.Response);
            }

            QeroCampaignDiscounts qeroResponse = JsonConvert.DeserializeObject<QeroCampaignDiscounts>(response.Response);
            qeroResponse.SubscriberId = secondaryId;

            return qeroResponse;
        }

        /// <summary>
        /// Sends the global StoreName and the gross amount, for example amountGross 1500 gives
        /// {"store_name":...,"amount_gross":1500}. It returns true on status 200 and throws
        /// otherwise.
        /// </summary>
        public bool CancelHoldMovement(string phoneNumber, int amountGross)
        {
            var data = JsonConvert.SerializeObject(new { store_name = GlobalVars.GlobalQeroSettings.StoreName, amount_gross = amountGross });
            WebHeaderCollection headers = new WebHeaderCollection { { "APIKEY", ClientAPIKey } };


            var response = Post("clients/transaction/hold/cancel/tele-" + phoneNumber, data, headers, 20000);

            if (response == null || response.ResponseCode != 200)
                throw new QeroCommunicationException(response?.ErrorDescription ?? "Can not obtain response from server!");

            return true;
        }

        /// <summary>
        /// Posts manual points to "client/tele-{id}/movement/manual". A request that throws makes
        /// the method return false rather than rethrow. A null or non-200 response still throws.
        /// </summary>
        public bool SetPointsManually(string secondaryId, QeroManualPoints manualPoints, bool hasContingency)
        {
            var data = JsonConvert.SerializeObject(manualPoints);
            RequestResponse response;
            WebHeaderCollection headers = new WebHeaderCollection { { "APIKEY", ClientAPIKey } };

            try
            {
                response = Post("client/tele-" + secondaryId + "/movement/manual", data, headers, 20000);
            }
            catch (Exception ex)
            {
                if (hasContingency)
                {
                    // Manual points carry no document id, so each saved contingency gets a new
                    // Guid and is not linked to any earlier attempt for the same data.
                    SaveContingency(Guid.NewGuid(), secondaryId, QeroMovementType.Manual, data, QeroErrorSource.Request, ex.Message);
                }

                return false;
            }

            if (response == null || response.ResponseCode != 200)
            {
                if (hasContingency)
                {
                    SaveContingency(Guid.NewGuid(), secondaryId, QeroMovementType.Manual, data, QeroErrorSource.Request,
                        response?.ErrorDescription ?? "Can not obtain response from server!");

                }

                throw new QeroCommunicationException(response?.ErrorDescription ?? "Can not obtain response from server!");
            }

            return true;
        }

        /// <summary>
        /// Requests the company token with ExternalAPIKey instead of the client key and returns the
        /// deserialized token object.
        /// </summary>
        public QeroTokenGoToSite GetTokenGoSite()
        {
            var endpoint = "company/token";
            WebHeaderCollection headers = new WebHeaderCollection { { "APIKEY", ExternalAPIKey } };

            var response = Get(endpoint, headers, 20000);

            if (response == null || response.ResponseCode != 200)
                throw new QeroCommunicationException(response?.ErrorDescription ?? "Can not obtain response from server!");

            return JsonConvert.DeserializeObject<QeroTokenGoToSite>(response.Response);

        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Sends a GET to Endpoint plus endPoint and returns the status code and body text. Timeout
        /// is in milliseconds, as HttpWebRequest.Timeout expects.
        /// </summary>
        private RequestResponse Get(string endPoint, WebHeaderCollection headerCollection = null, int timeout = 20000)
        {
            RequestResponse response = new RequestResponse();
            string result = String.Empty;
            string url = Endpoint + endPoint;

            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.Timeout = timeout;
                if (headerCollection != null)
                {
                    // Assigning Headers replaces the whole collection, so it must come before
                    // ContentType and Accept. HttpWebRequest stores those two in the same
                    // collection, and setting them first would lose them.
                    webRequest.Headers = headerCollection;
                }
                webRequest.ContentType = "application/json;charset=UTF-8";
                webRequest.Accept = "application/json";
                // NoCacheNoStore makes every call reach the server, so balances and subscriber
                // data are never served from a local cache.
                webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                webRequest.Method = "GET";


                // HttpWebRequest throws a WebException for 4xx and 5xx statuses, so only non-error
                // statuses reach the lines after this call.
                HttpWebResponse httpResponse = (HttpWebResponse)webRequest.GetResponse();
                using (Stream stream = httpResponse.GetResponseStream())
                using (StreamReader sr = new StreamReader(stream))
                {
                    result = sr.ReadToEnd();
                }


                response.ResponseCode = (int)httpResponse.StatusCode;
                response.Response = result;
                response.ErrorDescription = String.Empty;

                return response;

            }
            catch (WebException ex)
            {
                response.ResponseCode = 900;
                response.Response = ex.Message;

                // For an HTTP error status the response object is closed to release the
                // connection. The original WebException is then logged and rethrown, so the caller
                // gets the exception rather than this RequestResponse.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var res = ex.Response as HttpWebResponse;
                    response.ResponseCode = (int)res.StatusCode;
                    response.Response = res.StatusDescription;
                    res.Close();
                }
                response.ErrorDescription = ex.Message;

                Log.Write(ex);

                throw;

            }
            catch (Exception ex)
            {
                response.ResponseCode = 900;
                response.Response = result;
                response.ErrorDescription = ex.Message;

                Log.Write(ex);

                throw;
            }
        }

        /// <summary>
        /// Works like Get, but sends a POST with an optional UTF-8 JSON body. An HTTP error status
        /// is turned into a QeroCommunicationException that carries the server's error body.
        /// </summary>
        private RequestResponse Post(string endPoint, string data, WebHeaderCollection headerCollection = null, int timeout = 20000)
        {
            RequestResponse response = new RequestResponse();
            string result = String.Empty;
            string url = Endpoint + endPoint;

            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.Timeout = timeout;
                if (headerCollection != null)
                {
                    webRequest.Headers = headerCollection;
                }
                webRequest.ContentType = "application/json;charset=UTF-8";
                webRequest.Accept = "application/json";
                webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                webRequest.Method = "POST";


                // An empty or null data sends no body at all.
                if (!String.IsNullOrEmpty(data))
                {
                    byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(data);
                    // ContentLength counts UTF-8 bytes, not characters; for example "é" counts 2.
                    // It has to be set before GetRequestStream opens the stream for writing.
                    webRequest.ContentLength = postBytes.Length;

                    using (Stream requestStream = webRequest.GetRequestStream())
                    {
                        requestStream.Write(postBytes, 0, postBytes.Length);
                    }
                }


                HttpWebResponse httpResponse = (HttpWebResponse)webRequest.GetResponse();
                using (Stream stream = httpResponse.GetResponseStream())
                using (StreamReader sr = new StreamReader(stream))
                {
                    result = sr.ReadToEnd();
                }


                response.ResponseCode = (int)httpResponse.StatusCode;
                response.Response = result;
                response.ErrorDescription = String.Empty;

                return response;

            }
            catch (WebException ex)
            {
                response.ResponseCode = 900;
                response.Response = ex.Message;

                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var res = ex.Response as HttpWebResponse;
                    response.ResponseCode = (int)res.StatusCode;
                    response.Response = res.StatusDescription;

                    // The error body is read and logged before it is parsed. When it is not blank
                    // it is deserialized into QeroProtocolError, so callers can inspect the
                    // server's structured error on the thrown exception.
                    using (var reader = new StreamReader(res.GetResponseStream()))
                    {
                        var errorResponse = reader.ReadToEnd();

                        Log.Write(errorResponse);

                        var ce = new QeroCommunicationException(ex.Message);
                        if (!string.IsNullOrWhiteSpace(errorResponse))
                        {
                            ce.ProtocolError = JsonConvert.DeserializeObject<Entities.Qero.QeroProtocolError>(errorResponse);
                        }
                        // Throwing a new exception here replaces the WebException; its message is
                        // copied from ex.Message.
                        throw ce;
                    }
                }
                else
                {
                    response.ErrorDescription = ex.Message;

                    Log.Write(ex);

                    throw;

                }
            }
            catch (Exception ex)
            {
                response.ResponseCode = 900;
                response.Response = result;
                response.ErrorDescription = ex.Message;

                Log.Write(ex);

                throw;
            }
        }

        /// <summary>
        /// Mirrors Post with the PUT method. On an HTTP error status it closes the response and
        /// rethrows the WebException, without reading or parsing the error body.
        /// </summary>
        private RequestResponse Put(string endPoint, string data, WebHeaderCollection headerCollection = null, int timeout = 20000)
        {
            RequestResponse response = new RequestResponse();
            string result = String.Empty;
            string url = Endpoint + endPoint;

            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.Timeout = timeout;
                if (headerCollection != null)
                {
                    webRequest.Headers = headerCollection;
                }
                webRequest.ContentType = "application/json;charset=UTF-8";
                webRequest.Accept = "application/json";
                webRequest.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                webRequest.Method = "PUT";


                if (!String.IsNullOrEmpty(data))
                {
                    byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(data);
                    webRequest.ContentLength = postBytes.Length;

                    using (Stream requestStream = webRequest.GetRequestStream())
                    {
                        requestStream.Write(postBytes, 0, postBytes.Length);
                    }
                }


                HttpWebResponse httpResponse = (HttpWebResponse)webRequest.GetResponse();
                using (Stream stream = httpResponse.GetResponseStream())
                using (StreamReader sr = new StreamReader(stream))
                {
                    result = sr.ReadToEnd();
                }


                response.ResponseCode = (int)httpResponse.StatusCode;
                response.Response = result;
                response.ErrorDescription = String.Empty;

                return response;

            }
            catch (WebException ex)
            {
                response.ResponseCode = 900;
                response.Response = ex.Message;

                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var res = ex.Response as HttpWebResponse;
                    response.ResponseCode = (int)res.StatusCode;
                    response.Response = res.StatusDescription;
                    res.Close();
                }
                response.ErrorDescription = ex.Message;

                Log.Write(ex);

                throw;

            }
            catch (Exception ex)
            {
                response.ResponseCode = 900;
                response.Response = result;
                response.ErrorDescription = ex.Message;

                Log.Write(ex);

                throw;
            }
        }

        /// <summary>
        /// Copies the failed call's id, subscriber id, movement type, request JSON and error into a
        /// QeroContingency and hands it to the provider's Save. The subscriber id is stored in
        /// PhoneNumber.
        /// </summary>
        private void SaveContingency(Guid contingencyId, string secondaryId, QeroMovementType movementType, string postData, QeroErrorSource errorSource, string errorDescription)
        {
            QeroContingency qeroContingency = new QeroContingency
            {
                DocumentGuid = contingencyId,
                PhoneNumber = secondaryId,
                MovementType = movementType,
                ContentRequest = postData,
                ErrorSource = errorSource,
                ErrorDescription = errorDescription
            };

            // Accessing Value builds the provider on first use; later calls on this instance reuse
            // the same provider.
            _contingencyProvider.Value.Save(qeroContingency);
        }

        #endregion

    }
}
