/*
 * Sends one GlovoJson call to the Glovo business HTTP API and passes the reply back into it. The
 * public HttpRequest maps the call's Endpoint through the _endpoints table to an HTTP method and
 * path. It takes a JSON body for the estimate and create endpoints, and an id or paging values
 * from Post for the rest, rejecting missing credentials, data or parameters with an error text.
 * The private overload then makes one web request with Basic authentication and returns the raw
 * reply or the exception message. The instance keeps the credentials and the encoded Authorization
 * value for reuse across calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using RalnoRa.Entities;
using RalnoRa.Plugins;
using RalnoRa.Utils;

// The tests drive the Glovo client (internal) against the delivery platform's stand-in.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RalnoRa.Tests")]

namespace RalnoRa.Business.Glovo
{
    internal class GlovoComunication
    {
        // The service address is the application setting "GlovoServiceUri" when it is set.
        private static readonly string _url = System.Configuration.ConfigurationManager.AppSettings["GlovoServiceUri"] ?? "https://api.glovoapp.com";
        /// <summary>
        /// True only when both key and secret were given; every request checks it first.
        /// </summary>
        private bool _hasAccount = false;
        private string _apiKey;
        private string _apiSecret;
        /// <summary>
        /// Base64 of "key:secret", built on the first request and reused for every later one.
        /// </summary>
        private string _apiAuthorization;

        /// <summary>
        /// Ids and paging values are inserted with string.Format into the {0} and {1} placeholders.
        /// </summary>
        private Dictionary<Endpoint, Tuple<HttpMethod, string>> _endpoints = new Dictionary<Endpoint, Tuple<HttpMethod, string>>()
        {
            { Endpoint.EstimatePrice, new Tuple<HttpMethod, string>(HttpMethod.POST, "/b2b/orders/estimate") },
            { Endpoint.CreateOrder, new Tuple<HttpMethod, string>(HttpMethod.POST, "/b2b/orders") },
            { Endpoint.CreateOrderReturn, new Tuple<HttpMethod, string>(HttpMethod.POST, "/b2b/orders") },
            { Endpoint.CreateMultiplePickUpOrder, new Tuple<HttpMethod, string>(HttpMethod.POST, "/b2b/orders") },
            { Endpoint.CreateMultipleDropOffOrder, new Tuple<HttpMethod, string>(HttpMethod.POST, "/b2b/orders") },
            { Endpoint.GetOrder, new Tuple<HttpMethod, string>(HttpMethod.GET, "/b2b/orders/{0}") },
            { Endpoint.GetOrderTracking, new Tuple<HttpMethod, string>(HttpMethod.GET, "/b2b/orders/{0}/tracking") },
            { Endpoint.GetOrderCourierContact, new Tuple<HttpMethod, string>(HttpMethod.GET, "/b2b/orders/{0}/courier-contact") },
            { Endpoint.GetOrders,  new Tuple<HttpMethod, string>(HttpMethod.GET, "/b2b/orders?limit={0}&offset={1}") },
            { Endpoint.CancelOrder,  new Tuple<HttpMethod, string>(HttpMethod.POST, "/b2b/orders/{0}/cancel") }
        };
                        
        /// <summary>
        /// Null or empty credentials do not throw; the instance is built without an account, and
        /// each HttpRequest then fails with "No api credentials".
        /// </summary>
        public GlovoComunication(string apiKey, string apiSecret)
        {
            if (!string.IsNullOrEmpty(apiKey) && !string.IsNullOrEmpty(apiSecret))
            {
                _apiKey = apiKey;
                _apiSecret = apiSecret;
                _hasAccount = true;
            }
        }

        /// <summary>
        /// Maps the call to a method, URL and optional body, then sends it. On success it hands the
        /// reply text to data.Deserialize and returns true; on any failure it returns false with
        /// the reason in error.
        /// </summary>
        internal bool HttpRequest(GlovoJson data, out string error)
        {
            error = null;
            if (!_hasAccount)
            {
                error = "No api credentials";
                return false;
            }
            if (data == null)
            {
                error = "No data defined";
                return false;
            }

            string toSend = null;
            string endpoint = null;
            HttpMethod methodToSend = HttpMethod.None;
            switch (data.EndpointType)
            {
                case Endpoint.EstimatePrice:
                case Endpoint.CreateOrder:
                case Endpoint.CreateOrderReturn:
                case Endpoint.CreateMultiplePickUpOrder:
                case Endpoint.CreateMultipleDropOffOrder:
                    // Only these endpoints carry a body; their paths need no placeholders.
                    toSend = data.Serialize();
                    methodToSend = _endpoints[data.EndpointType].Item1;
                    endpoint = _url + _endpoints[data.EndpointType].Item2.ToString();
                    break;
                case Endpoint.GetOrder:
                case Endpoint.GetOrderTracking:
                case Endpoint.GetOrderCourierContact: 
                case Endpoint.CancelOrder:
                    // For example, id "123" on GetOrderTracking gives the service address plus
                    // "/b2b/orders/123/tracking"; CancelOrder is a POST with no body.
                    if (!string.IsNullOrEmpty(data.Post.Id))
                    {
                        methodToSend = _endpoints[data.EndpointType].Item1;
                        endpoint = _url + string.Format(_endpoints[data.EndpointType].Item2.ToString(), data.Post.Id);
                    }
                    else
                    {
                        error = "No id defined";
                    }
                    break;
                case Endpoint.GetOrders:
                    // A limit of zero or less is refused; the offset is used as given, zero
                    // included.
                    if(data.Post.Limit > 0)
                    {
                        methodToSend = _endpoints[data.EndpointType].Item1;
                        endpoint = _url + string.Format(_endpoints[data.EndpointType].Item2.ToString(), data.Post.Limit, data.Post.Offset);
                    }
                    else
                    {
                        error = "No limit defined";
                    }
                    break;
            }

            // Empty when an id or limit check failed, which keeps its own message, or when the
            // endpoint matched no case, which gets the generic one.
            if (string.IsNullOrEmpty(endpoint))
            {
                error = error ?? "No endpoint defined";
                return false;
            }

            string result;
            if (HttpRequest(methodToSend, endpoint, toSend, out result))
            {
                data.Deserialize(result);
                return true;
            }
            else
            {
                // The private overload returns the exception message in place of a body.
                error = result;
            }

            return false;
        }

        /// <summary>
        /// Never throws: any exception, including the WebException raised for an error status or
        /// for the timeout, becomes false with its message in result.
        /// </summary>
        private bool HttpRequest(HttpMethod method, string endpoint, string json, out string result)
        {
            try
            {
                if (string.IsNullOrEmpty(_apiAuthorization))
                {
                    // For example, key "k" and secret "s" give "azpz"; Encoding.ASCII first turns
                    // any non-ASCII character into "?".
                    byte[] credentialBytes = Encoding.ASCII.GetBytes(_apiKey + ":" + _apiSecret);
                    _apiAuthorization = Convert.ToBase64String(credentialBytes);
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(endpoint);
                // Five seconds, in milliseconds.
                request.Timeout = 5000;
                request.ContentType = "application/json;charset=UTF-8";
                request.Accept = "application/json";
                // Keeps order reads from being answered by a local HTTP cache.
                request.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
                request.Method = method.ToString();
                request.Headers.Add("Authorization", "Basic " + _apiAuthorization);

                if (json != null)
                {
                    // ContentLength is the UTF-8 byte count, which exceeds the character count for
                    // non-ASCII text.
                    byte[] byteArray = Encoding.UTF8.GetBytes(json);
                    // Set the ContentLength property of the WebRequest.
                    request.ContentLength = byteArray.Length;
                    // Get the request stream.
                    using (Stream dataStream = request.GetRequestStream())
                    {
                        // Write the data to the request stream.
                        dataStream.Write(byteArray, 0, byteArray.Length);
                    }
                }
                else if (method == HttpMethod.POST)
                {
                    // Mono sends no length for a POST without a body (the cancel), which servers refuse (411).
                    request.ContentLength = 0;
                }

                using (Stream dataResponse = ((HttpWebResponse)request.GetResponse()).GetResponseStream())
                {
                    using (StreamReader readStream = new StreamReader(dataResponse))
                    {
                        // The whole reply is read as one string for the caller to deserialize.
                        result = readStream.ReadToEnd();
                    }
                }
                return true;
            }
            catch(WebException ex)
            {
                result = ex.Message;
                return false;
            }
            catch (Exception ex)
            {
                result = ex.Message;
                return false;
            }
        }
    }
}
