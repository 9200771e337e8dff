/*
 * Wraps an SMS gateway's HTTP API: each request method builds a form-encoded body, POSTs it,
 * blocks until two chained async callbacks have read the whole reply into a RequestState, and
 * deserializes that reply as JSON into a typed response. CheckAccount must succeed first on the
 * same instance, because it stores the client key in an instance field that the credit, MB
 * reference, sending, password and transfer calls require. GetMBPayments and CreateAccount use the
 * static account and key fields instead. Failures come back as ErrorCode and ErrorDesc on the
 * returned response object, with code 90 for any caught exception.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using RalnoRa.Entities.SMS;
using RalnoRa.Enumerations;
using RalnoRa.Utils;
using Localization = RalnoRa.Utils.Localization;

namespace RalnoRa.Business.SMS
{
    /// <summary>
    /// Only _clientAPIKey is per instance; endpoint URLs and fallback credentials are static and
    /// shared by every instance.
    /// </summary>
    public class SmsManager
    {
        /// <summary>
        /// _account and _apiKey are sent as credentials only by GetMBPayments and CreateAccount,
        /// which never read the key obtained through CheckAccount.
        /// </summary>
        private static string _account = "YOUR_ACCOUNT";
        private static string _apiKey = "YOUR_API_KEY";

        // The gateway's and the panel's addresses are the application settings "SmsGatewayUrl" and "SmsPanelUrl" when set.
        private static string _gatewayUrl = ConfigurationManager.AppSettings["SmsGatewayUrl"] ?? "https://203.0.113.10/sms/";
        private static string _panelUrl = ConfigurationManager.AppSettings["SmsPanelUrl"] ?? "https://smspanel.example/";

        /// <summary>
        /// Static initializers run in textual order, so these URLs must stay below _gatewayUrl and
        /// _panelUrl; above them they would concatenate a null base and yield bare relative paths.
        /// They are built once at type initialization, so later changes to the base fields do not
        /// reach them.
        /// </summary>
        private static string _checkApiUrl = _panelUrl + "WLAPI/getAPIKey.php?";
        private static string _createAccountUrl = _gatewayUrl + "API/createSubUser.php?";
        private static string _getMBRefUrl = _gatewayUrl + "admin/WLAPI/getMB.php?";
        private static string _getCreditsUrl = _gatewayUrl + "API/getAvailableCredits.php?";
        private static string _sendSmsUrl = _gatewayUrl + "API/sendSMS.php?";
        private static string _changePasswordUrl = _gatewayUrl + "admin/WLAPI/changePassword.php?";
        private static string _transferCreditsUrl = _gatewayUrl + "API/transferCredits.php?";
        private static string _mbPaymentsUrl = _gatewayUrl + "admin/WLAPI/getMBPayments.php?";

        /// <summary>
        /// Null until CheckAccount succeeds; the key-dependent methods test it with IsNullOrEmpty
        /// and return error code 14 without sending anything when it is missing.
        /// </summary>
        private string _clientAPIKey;

        public SmsManager()
        {
        }

        /// <summary>
        /// Returns true and caches the key only when the server reply has Success set; on failure
        /// any key cached earlier is left untouched.
        /// </summary>
        public bool CheckAccount()
        {
            SmsGetApiResponse response = GetApiKey();
            if (response.Success)
            {
                _clientAPIKey = response.APIKey;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The licence number and cached key are inserted as they are, without URL encoding; before
        /// a successful CheckAccount the licensekey value is empty.
        /// </summary>
        public string GetAccountUrl()
        {
            return string.Format(_gatewayUrl + "admin/WLAPI/loginAPI.php?account={0}&licensekey={1}", XDLicence.Number, _clientAPIKey);
        }


        #region Public Methods

        /// <summary>
        /// Needs neither the cached key nor an internet check, so it is the call that bootstraps
        /// _clientAPIKey; any failure yields a response whose Success stays at its default.
        /// </summary>
        public SmsGetApiResponse GetApiKey()
        {
            var response = new SmsGetApiResponse();

            try
            {
                // The token is a SHA1 hash of the client VAT and the local date, for example VAT
                // plus "-" plus "yyyy-MM-dd", so it changes at local midnight.
                var date = DateTime.Now.ToString("yyyy-MM-dd");
                var token = Hash.GetHash(XDLicence.ClientVat + "-" + date, Hash.HashType.SHA1, new ASCIIEncoding());

                string request = "";
                request = string.Format("account={0}&token={1}", XDLicence.Number, token);

                var webRequest = (HttpWebRequest)WebRequest.Create(_checkApiUrl);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
                // Only this call and SendSms set explicit two-second timeouts; the other requests
                // keep the HttpWebRequest defaults.
                webRequest.Timeout = 2000;
                webRequest.ReadWriteTimeout = 2000;

                byte[] postBytes = Encoding.UTF8.GetBytes(request);
                // ContentLength has to be set before GetRequestStream is called, because the
                // header is fixed once the body stream is opened.
                webRequest.ContentLength = postBytes.Length;

                using (var requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(postBytes, 0, postBytes.Length);
                }

                // A fresh RequestState per call gives each request its own buffer, accumulator and
                // unsignalled wait handle, so no reset is needed between calls.
                var requestState = new RequestState();
                requestState.Request = webRequest;

                // The calling thread blocks on Done until ReadCallBack reaches end of stream or
                // either callback catches an exception and signals it.
                webRequest.BeginGetResponse(ResponseCallBack, requestState);
                requestState.Done.WaitOne();
                // If nothing was read, DeserializeObject returns null for the empty text and the
                // ?? keeps the blank response created at the start.
                response = JsonConvert.DeserializeObject<SmsGetApiResponse>(requestState.RequestData.ToString()) ?? response;

                requestState.Response.Close();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Every exception, whether from networking, JSON parsing or closing the response,
                // is reported as code 90 with the exception message.
                response.ErrorCode = 90;
                response.ErrorDesc = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Checks connectivity first (code 88 when offline), then the cached key (code 14 when
        /// missing), and only then posts account and key to the credits endpoint.
        /// </summary>
        public SmsCreditsResponse GetCredits()
        {
            var response = new SmsCreditsResponse();

            try
            {
                if (NetworkUtils.CheckForInternetConnection())
                {
                    if (!string.IsNullOrEmpty(_clientAPIKey))
                    {
                        string request = "";
                        request = string.Format("account={0}&licensekey={1}", XDLicence.Number, _clientAPIKey);

                        var webRequest = (HttpWebRequest)WebRequest.Create(_getCreditsUrl);
                        webRequest.Method = "POST";
                        webRequest.ContentType = "application/x-www-form-urlencoded";

                        byte[] postBytes = Encoding.UTF8.GetBytes(request);
                        webRequest.ContentLength = postBytes.Length;

                        using (var requestStream = webRequest.GetRequestStream())
                        {
                            requestStream.Write(postBytes, 0, postBytes.Length);
                        }

                        var requestState = new RequestState();
                        requestState.Request = webRequest;

                        webRequest.BeginGetResponse(ResponseCallBack, requestState);
                        requestState.Done.WaitOne();
                        response = JsonConvert.DeserializeObject<SmsCreditsResponse>(requestState.RequestData.ToString()) ?? response;

                        requestState.Response.Close();
                    }
                    else
                    {
                        response.ErrorCode = 14;
                        response.ErrorDesc = Localization.Language.Translate(44469);
                    }
                }
                else
                {
                    response.ErrorCode = 88;
                    response.ErrorDesc = Localization.Language.Translate(38145);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                response.ErrorCode = 90;
                response.ErrorDesc = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Same guard order and request shape as GetCredits, aimed at the MB reference endpoint and
        /// deserialized into SmsGetMBRefsResponse.
        /// </summary>
        public SmsGetMBRefsResponse GetMBRefs()
        {
            var response = new SmsGetMBRefsResponse();

            try
            {
                if (NetworkUtils.CheckForInternetConnection())
                {
                    if (!string.IsNullOrEmpty(_clientAPIKey))
                    {
                        string request = "";
                        request = string.Format("account={0}&licensekey={1}", XDLicence.Number, _clientAPIKey);

                        var webRequest = (HttpWebRequest)WebRequest.Create(_getMBRefUrl);
                        webRequest.Method = "POST";
                        webRequest.ContentType = "application/x-www-form-urlencoded";

                        byte[] postBytes = Encoding.UTF8.GetBytes(request);
                        webRequest.ContentLength = postBytes.Length;

                        using (var requestStream = webRequest.GetRequestStream())
                        {
                            requestStream.Write(postBytes, 0, postBytes.Length);
                        }

                        var requestState = new RequestState();
                        requestState.Request = webRequest;

                        webRequest.BeginGetResponse(ResponseCallBack, requestState);
                        requestState.Done.WaitOne();
                        response = JsonConvert.DeserializeObject<SmsGetMBRefsResponse>(requestState.RequestData.ToString()) ?? response;

                        requestState.Response.Close();
                    }
                    else
                    {
                        response.ErrorCode = 14;
                        response.ErrorDesc = Localization.Language.Translate(44469);
                    }
                }
                else
                {
                    response.ErrorCode = 88;
                    response.ErrorDesc = Localization.Language.Translate(38145);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                response.ErrorCode = 90;
                response.ErrorDesc = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Unlike the other key-dependent calls it skips the internet check, so an offline send
        /// fails inside the request and surfaces as code 90.
        /// </summary>
        public SmsSendResponse SendSms(XDSms sms)
        {
            var response = new SmsSendResponse();

            try
            {
                if (!string.IsNullOrEmpty(_clientAPIKey))
                {
                    // Builds a comma-separated list; null or empty entries are skipped, and a null
                    // PhoneNumbers list throws in the foreach and ends as code 90.
                    var numbers = string.Empty;

                    foreach (string number in sms.PhoneNumbers)
                    {
                        if (!string.IsNullOrEmpty(number))
                        {
                            var n = number;

                            // For Angolan licences, numbers without a 244 country prefix get one,
                            // so "923000000" becomes "244923000000"; numbers starting with "+244"
                            // are kept with the plus.
                            if (XDLicence.ClientCountryCode == (int)XDGlobalCode.Angola && !number.StartsWith("244") && !number.StartsWith("+244"))
                            {
                                n = "244" + number;
                            }

                            // The comparison is by reference against the list's last element, so
                            // that element is appended without a trailing comma, giving for
                            // example "244911,244922" for two numbers.
                            if ((object)number == (object)sms.PhoneNumbers.Last())
                            {
                                numbers += n;
                            }
                            else
                            {
                                numbers += n + ",";
                            }
                        }
                    }

                    // An empty list here means every entry was null or empty; no request is sent
                    // and the caller gets code 1000.
                    if (!string.IsNullOrEmpty(numbers))
                    {
                        string messageText = WebUtility.UrlEncode(sms.MessageText);

                        // The joined numbers are URL-encoded as one value, so commas travel as %2C
                        // and the server receives the list in a single phoneNumber field.
                        string request = string.Format("account={0}&licensekey={1}&phoneNumber={2}&messageText={3}",
                                                       XDLicence.Number,
                                                       _clientAPIKey,
                                                       WebUtility.UrlEncode(numbers),
                                                       messageText);

                        // Optional fields are appended only when set: TTL when positive, sender
                        // from the message or else from the global SMS config.
                        if (sms.TTL > 0)
                        {
                            request += string.Format("&TTL={0}", sms.TTL);
                        }

                        if (!string.IsNullOrEmpty(sms.AlfaSender))
                        {
                            request += string.Format("&alfaSender={0}", WebUtility.UrlEncode(sms.AlfaSender));
                        }
                        else
                        {
                            if (GlobalVars.GlobalSMSConfig != null && !string.IsNullOrEmpty(GlobalVars.GlobalSMSConfig.AlfaSender))
                            {
                                request += string.Format("&alfaSender={0}", WebUtility.UrlEncode(GlobalVars.GlobalSMSConfig.AlfaSender));
                            }
                        }

                        // A start date is sent only when it is more than one minute ahead of local
                        // time, formatted "yyyy-MM-dd HH:mm:ss"; nearer or past dates leave the
                        // field out.
                        if (sms.StartDate > DateTime.Now.AddMinutes(1))
                        {
                            request += string.Format("&startDate={0}", sms.StartDate.ToString("yyyy-MM-dd HH:mm:ss"));
                        }

                        var webRequest = (HttpWebRequest)WebRequest.Create(_sendSmsUrl);
                        webRequest.Method = "POST";
                        webRequest.ContentType = "application/x-www-form-urlencoded";
                        webRequest.Timeout = 2000;
                        webRequest.ReadWriteTimeout = 2000;

                        byte[] postBytes = Encoding.UTF8.GetBytes(request);
                        webRequest.ContentLength = postBytes.Length;

                        using (var requestStream = webRequest.GetRequestStream())
                        {
                            requestStream.Write(postBytes, 0, postBytes.Length);
                        }

                        var requestState = new RequestState();
                        requestState.Request = webRequest;

                        webRequest.BeginGetResponse(ResponseCallBack, requestState);
                        requestState.Done.WaitOne();
                        response = JsonConvert.DeserializeObject<SmsSendResponse>(requestState.RequestData.ToString()) ?? response;

                        requestState.Response.Close();
                    }
                    else
                    {
                        // A new object replaces the blank response so only the code 1000 error
                        // fields are set.
                        response = new SmsSendResponse();
                        response.ErrorCode = 1000;
                        response.ErrorDesc = Localization.Language.Translate(38146);
                    }
                }
                else
                {
                    response.ErrorCode = 14;
                    response.ErrorDesc = "A chave da API não está definida";
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                response.ErrorCode = 90;
                response.ErrorDesc = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Has no connectivity or key guard and posts the static _account and _apiKey with the date
        /// formatted "yyyy-MM-dd"; only the date part of the argument is sent.
        /// </summary>
        public SmsMBPaymentsResponse GetMBPayments(DateTime date)
        {
            var response = new SmsMBPaymentsResponse();

            try
            {
                string request = "";
                request = string.Format("username={0}&licensekey={1}&date={2}", _account, _apiKey, date.ToString("yyyy-MM-dd"));

                var webRequest = (HttpWebRequest)WebRequest.Create(_mbPaymentsUrl);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";

                byte[] postBytes = Encoding.UTF8.GetBytes(request);
                webRequest.ContentLength = postBytes.Length;

                using (var requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(postBytes, 0, postBytes.Length);
                }

                var requestState = new RequestState();
                requestState.Request = webRequest;

                webRequest.BeginGetResponse(ResponseCallBack, requestState);
                requestState.Done.WaitOne();
                response = JsonConvert.DeserializeObject<SmsMBPaymentsResponse>(requestState.RequestData.ToString()) ?? response;

                requestState.Response.Close();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                response.ErrorCode = 90;
                response.ErrorDesc = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Sends the licence number under the username field, with key and new password
        /// URL-encoded; the guard order and error codes match GetCredits.
        /// </summary>
        public SmsChangePasswordResponse ChangePassword(string password)
        {
            var response = new SmsChangePasswordResponse();

            try
            {
                if (NetworkUtils.CheckForInternetConnection())
                {
                    if (!string.IsNullOrEmpty(_clientAPIKey))
                    {
                        string request = "";
                        request = string.Format("username={0}&licensekey={1}&password={2}", XDLicence.Number, WebUtility.UrlEncode(_clientAPIKey), WebUtility.UrlEncode(password));

                        var webRequest = (HttpWebRequest)WebRequest.Create(_changePasswordUrl);
                        webRequest.Method = "POST";
                        webRequest.ContentType = "application/x-www-form-urlencoded";

                        byte[] postBytes = Encoding.UTF8.GetBytes(request);
                        webRequest.ContentLength = postBytes.Length;

                        using (var requestStream = webRequest.GetRequestStream())
                        {
                            requestStream.Write(postBytes, 0, postBytes.Length);
                        }

                        var requestState = new RequestState();
                        requestState.Request = webRequest;

                        webRequest.BeginGetResponse(ResponseCallBack, requestState);
                        requestState.Done.WaitOne();
                        response = JsonConvert.DeserializeObject<SmsChangePasswordResponse>(requestState.RequestData.ToString()) ?? response;

                        requestState.Response.Close();
                    }
                    else
                    {
                        response.ErrorCode = 14;
                        response.ErrorDesc = "A chave da API não está definida";
                    }
                }
                else
                {
                    response.ErrorCode = 88;
                    response.ErrorDesc = Localization.Language.Translate(38145);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                response.ErrorCode = 90;
                response.ErrorDesc = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Creates a gateway user from the static account credentials plus the licence's commercial
        /// name, VAT and address; it checks connectivity but not the cached key, and every field is
        /// URL-encoded.
        /// </summary>
        public SmsCreateAccountResponse CreateAccount(string userName, string password)
        {
            var response = new SmsCreateAccountResponse();

            try
            {
                if (NetworkUtils.CheckForInternetConnection())
                {
                    string request = string.Format("account={0}&licensekey={1}&username={2}&name={3}&nif={4}&address={5}&password={6}",
                                                   WebUtility.UrlEncode(_account),
                                                   WebUtility.UrlEncode(_apiKey),
                                                   WebUtility.UrlEncode(userName),
                                                   WebUtility.UrlEncode(XDLicence.ClientComercialName),
                                                   WebUtility.UrlEncode(XDLicence.ClientVat),
                                                   WebUtility.UrlEncode(XDLicence.ClientAddress),
                                                   WebUtility.UrlEncode(password));

                    var webRequest = (HttpWebRequest)WebRequest.Create(_createAccountUrl);
                    webRequest.Method = "POST";
                    webRequest.ContentType = "application/x-www-form-urlencoded";

                    byte[] postBytes = Encoding.UTF8.GetBytes(request);
                    webRequest.ContentLength = postBytes.Length;

                    using (var requestStream = webRequest.GetRequestStream())
                    {
                        requestStream.Write(postBytes, 0, postBytes.Length);
                    }

                    var requestState = new RequestState();
                    requestState.Request = webRequest;

                    webRequest.BeginGetResponse(ResponseCallBack, requestState);
                    requestState.Done.WaitOne();
                    response = JsonConvert.DeserializeObject<SmsCreateAccountResponse>(requestState.RequestData.ToString()) ?? response;

                    requestState.Response.Close();
                }
                else
                {
                    response.ErrorCode = 88;
                    response.ErrorDesc = Localization.Language.Translate(38145);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                response.ErrorCode = 90;
                response.ErrorDesc = ex.Message;
            }

            return response;
        }

        /// <summary>
        /// Moves credits identified by packageID to the named sub user; packageID is an int and
        /// goes into the body unencoded, while subUser and key are URL-encoded.
        /// </summary>
        public SmsTransferCreditsResponse TransferCredits(string subUser, int packageID)
        {
            var response = new SmsTransferCreditsResponse();

            try
            {
                if (NetworkUtils.CheckForInternetConnection())
                {
                    if (!string.IsNullOrEmpty(_clientAPIKey))
                    {
                        string request = "";
                        request = string.Format("account={0}&licensekey={1}&username={2}&packageID={3}", XDLicence.Number, WebUtility.UrlEncode(_clientAPIKey), WebUtility.UrlEncode(subUser), packageID);

                        var webRequest = (HttpWebRequest)WebRequest.Create(_transferCreditsUrl);
                        webRequest.Method = "POST";
                        webRequest.ContentType = "application/x-www-form-urlencoded";

                        byte[] postBytes = Encoding.UTF8.GetBytes(request);
                        webRequest.ContentLength = postBytes.Length;

                        using (var requestStream = webRequest.GetRequestStream())
                        {
                            requestStream.Write(postBytes, 0, postBytes.Length);
                        }

                        var requestState = new RequestState();
                        requestState.Request = webRequest;

                        webRequest.BeginGetResponse(ResponseCallBack, requestState);
                        requestState.Done.WaitOne();
                        response = JsonConvert.DeserializeObject<SmsTransferCreditsResponse>(requestState.RequestData.ToString()) ?? response;

                        requestState.Response.Close();
                    }
                    else
                    {
                        response.ErrorCode = 14;
                        response.ErrorDesc = "A chave da API não está definida";
                    }
                }
                else
                {
                    response.ErrorCode = 88;
                    response.ErrorDesc = Localization.Language.Translate(38145);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                response.ErrorCode = 90;
                response.ErrorDesc = ex.Message;
            }

            return response;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// First stage of the read chain: it ends the pending response, keeps it in the state so
        /// the caller can close it, and starts the first 1024-byte read.
        /// </summary>
        private void ResponseCallBack(IAsyncResult asynchronousResult)
        {
            RequestState requestState = null;
            try
            {
                requestState = (RequestState)asynchronousResult.AsyncState;
                WebRequest webRequest = (WebRequest)requestState.Request;
                requestState.Response = webRequest.EndGetResponse(asynchronousResult);

                Stream responseStream = requestState.Response.GetResponseStream();
                requestState.ResponseStream = responseStream;
                responseStream.BeginRead(requestState.BufferRead, 0,
                    1024, new AsyncCallback(ReadCallBack), requestState);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Signalling on failure is what releases the caller blocked on Done; without it
                // WaitOne would wait forever.
                if (requestState != null && requestState.Done != null)
                {
                    requestState.Done.Set();
                }
            }
        }

        /// <summary>
        /// Second stage, re-entered once per chunk until the stream is drained.
        /// </summary>
        private void ReadCallBack(IAsyncResult asyncResult)
        {
            RequestState requestState = null;
            try
            {
                requestState = (RequestState)asyncResult.AsyncState;

                Stream responseStream = requestState.ResponseStream;
                int read = responseStream.EndRead(asyncResult);
                // Each positive read decodes that chunk as ASCII, appends it to RequestData and
                // queues the next read into the same buffer; a zero-byte read means end of stream.
                if (read > 0)
                {
                    requestState.RequestData.Append(Encoding.ASCII.GetString(requestState.BufferRead, 0, read));

                    responseStream.BeginRead(requestState.BufferRead, 0,
                        1024, new AsyncCallback(ReadCallBack), requestState);
                }
                else
                {
                    // Done is set only here or in a catch block, so the waiting method
                    // deserializes only after the last chunk or after an error.
                    requestState.Done.Set();
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
                if (requestState != null && requestState.Done != null)
                {
                    requestState.Done.Set();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Carries one request's objects between the calling method and the two callbacks; the caller
    /// reads RequestData and closes Response after Done is signalled.
    /// </summary>
    public class RequestState
    {
        public byte[] BufferRead;
        public WebRequest Request;
        public WebResponse Response;
        public Stream ResponseStream;
        /// <summary>
        /// Created unsignalled; as a ManualResetEvent it stays signalled once set, which is why
        /// each request uses a new RequestState.
        /// </summary>
        public ManualResetEvent Done = new ManualResetEvent(false);
        /// <summary>
        /// BUFFER_SIZE matches the 1024 count passed to every BeginRead, so reads never exceed the
        /// buffer.
        /// </summary>
        private const int BUFFER_SIZE = 1024;
        /// <summary>
        /// Despite its name it accumulates the response body text, not the request.
        /// </summary>
        public StringBuilder RequestData;

        public RequestState()
        {
            Request = null;
            ResponseStream = null;
            BufferRead = new byte[BUFFER_SIZE];
            RequestData = new StringBuilder("");
        }
    }
}
