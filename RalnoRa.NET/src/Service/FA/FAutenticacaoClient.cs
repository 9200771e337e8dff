/*
 * Runs a browser-based OAuth authorization against autenticacao.gov.pt that asks for a SAFE
 * signature account to be created, then reads the resulting attributes back. CreateSafeAccount
 * builds the authorization URL, queues a loopback HttpListener and opens the URL in the default
 * browser. The listener serves embedded HTML pages. When /Returned receives its data, the listener
 * parses the access token and raises TokenReceived, or raises ErrorReceived on cancellation or
 * error. The token is then used by GetAttributeManagerCredentials and GetAttributes, and
 * ExtractSafeAccountFromAttributes turns the attribute list into a SafeAccount using the email and
 * limit that CreateSafeAccount stored on the same instance. The listener and its running flag are
 * static, so all instances share them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JWT.Algorithms;
using JWT.Builder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Service.FA {

    /// <summary>
    /// Deserialized from the attribute manager POST response; its two values are the token and
    /// context id that GetAttributes takes.
    /// </summary>
    public class AttributeManagerCredentials {
        [JsonProperty("token")]
        public string Token { get; set; }
        [JsonProperty("authenticationContextId")]
        public string AuthenticationContext { get; set; }
    }

    public class FaAttribute {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// Built by ExtractAutenticacaoTokenInfo; ExpirationDate is local time, computed as the moment
    /// of parsing plus the expires_in seconds.
    /// </summary>
    public class FaToken {
        public string AccessToken { get; set; }
        public DateTime ExpirationDate { get; set; }
    }

    public class FAutenticacaoClient {
        private const string ClientId = "YOUR_CLIENT_ID";
        private const string ClientName = "YOUR_CLIENT_NAME";
        /// <summary>
        /// The listener prefix; AuthorizeUrl and LocalRedirectUrl lie under it, and
        /// StartLocalServer tells requests apart by their AbsolutePath alone ("/Authorized" or
        /// "/Returned").
        /// </summary>
        private const string Loopback = "http://127.0.0.1:52450/";
        private const string AuthorizeUrl = "http://127.0.0.1:52450/Authorized";
        private const string LocalRedirectUrl = "http://127.0.0.1:52450/Returned";
        // The service addresses are the application settings "AutenticacaoGovAuthUri" and
        // "AutenticacaoGovAttributeManagerUri" when they are set.
        private static readonly string BaseAuthUrl = System.Configuration.ConfigurationManager.AppSettings["AutenticacaoGovAuthUri"] ?? "https://autenticacao.gov.pt/oauth/askauthorization?redirect_uri={0}&client_id={1}&scope={2}&response_type=token";

        /// <summary>
        /// Used with POST to obtain credentials and with GET, plus token and context id, to read
        /// attributes.
        /// </summary>
        private static readonly string BaseAttributeManagerUrl = System.Configuration.ConfigurationManager.AppSettings["AutenticacaoGovAttributeManagerUri"] ?? "https://autenticacao.gov.pt/oauthresourceserver/api/AttributeManager";

        /// <summary>
        /// Set by CreateSafeAccount and copied into the SafeAccount; stays null until
        /// CreateSafeAccount has run on this instance.
        /// </summary>
        private string _userEmail;

        /// <summary>
        /// Matched as a substring, because the attribute name sent in the scope carries its
        /// parameters after this prefix.
        /// </summary>
        const string SafeAccountCreationAttributePrefix = "http://interop.gov.pt/SAFE/createSignatureAccount";

        /// <summary>
        /// Raised on the listener's background task, not on the caller's thread.
        /// </summary>
        public event AutenticacaoTokenReceived TokenReceived;
        public event FaErrorReceived ErrorReceived;


        /// <summary>
        /// Overwritten by CreateSafeAccount and copied into the SafeAccount by
        /// ExtractSafeAccountFromAttributes.
        /// </summary>
        private int _signatureLimit = 450000;


        public FAutenticacaoClient() {
            // OR-ing adds TLS 1.1 and 1.2 to the process-wide setting without removing protocols
            // that are already enabled.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Returns once the listener task is queued and the browser is opened; the outcome arrives
        /// later through TokenReceived or ErrorReceived.
        /// </summary>
        public void CreateSafeAccount(string enterpriseNipc, string enterpriseAdditionalInfo, string email,
            DateTime? expirationDate, int signaturesLimit = 450000) {
            _signatureLimit = signaturesLimit;
            _userEmail = email;


            // The free text and the date (in the current culture, with spaces) are escaped within the attribute, and
            // the attribute as a whole within the URL, so that it stays one entry of the space-separated scope.
            string safeAttribute = $"http://interop.gov.pt/SAFE/createSignatureAccount?enterpriseNipc={enterpriseNipc}" +
            (!String.IsNullOrWhiteSpace(enterpriseAdditionalInfo) ? $"$enterpriseAdditionalInfo={Uri.EscapeDataString(enterpriseAdditionalInfo)}" : "") +
            $"$email={email}" +
            $"$creationClientName={ClientName}" +
            (expirationDate != null ? $"$expirationDate={Uri.EscapeDataString(expirationDate.ToString())}" : "") +
            $"$signaturesLimit={signaturesLimit}";

            // Scope entries are separated by "%20", an already-escaped space, because the scope
            // string is placed in the URL as is.
            var baseAttributes = new StringBuilder();

            baseAttributes.Append(FAAttributes.NIC);
            baseAttributes.Append("%20");
            baseAttributes.Append(FAAttributes.NomeProprio);
            baseAttributes.Append("%20");
            baseAttributes.Append(FAAttributes.NomeApelido);
            baseAttributes.Append("%20");
            baseAttributes.Append(FAAttributes.DataValidade);
            baseAttributes.Append("%20");
            baseAttributes.Append(FAAttributes.DataNascimento);
            baseAttributes.Append("%20");
            baseAttributes.Append(Uri.EscapeDataString(safeAttribute));

            // Fills BaseAuthUrl's placeholders: {0} redirect_uri with AuthorizeUrl, {1} client_id,
            // {2} scope.
            string url = string.Format(BaseAuthUrl, AuthorizeUrl, ClientId, baseAttributes.ToString());

            // The listener is queued before the browser opens, so that the browser's requests to
            // the loopback address have a server to answer them.
            StartLocalServer();
            Process.Start(url);
        }


        /// <summary>
        /// True while the listener loop should run; cleared by the close helpers and by
        /// StopLocalServer.
        /// </summary>
        private static bool _continueRunning = false;

        private static HttpListener httpListener = new HttpListener();

        void StartLocalServer() {
            Task.Factory.StartNew(() => {
                try {
                    _continueRunning = true;
                    // The prefix is removed again after Stop, so the next run adds it to an empty
                    // list.
                    httpListener.Prefixes.Add(Loopback);
                    httpListener.Start();
                    while (_continueRunning) {
                        try {
                            // GetContext blocks until a request arrives, so a cleared flag only
                            // ends the loop after the next request.
                            HttpListenerContext context = httpListener.GetContext();
                            if (context.Request.Url.AbsolutePath == new Uri(AuthorizeUrl).AbsolutePath) {
                                // This case serves the error page and ends the loop without
                                // raising ErrorReceived, unlike the matching case on /Returned.
                                if (context.Request.QueryString["state"] == "invalid_request") {
                                    OutputResourceHtmlAndCloseServer(context, "RalnoRa.Resources.html.error.html");
                                    break;
                                }
                                OutputResourceHtml(context, "RalnoRa.Resources.html.start.html");
                            } else if (context.Request.Url.AbsolutePath == new Uri(LocalRedirectUrl).AbsolutePath) {
                                string redirectData = context.Request.QueryString["data"];
                                // A /Returned request without a data parameter makes Contains
                                // throw; the inner catch logs the exception and the loop waits for
                                // another request.
                                if (redirectData.Contains("cancelled")) {
                                    OutputResourceHtmlAndCloseServer(context, "RalnoRa.Resources.html.cancelled.html");
                                    ErrorReceived?.Invoke("A autorização foi cancelada do lado do website. Por favor tente efetuar esta operação novamente.");
                                    break;
                                }
                                if (redirectData.Contains("invalid_request")) {
                                    OutputResourceHtmlAndCloseServer(context, "RalnoRa.Resources.html.error.html");
                                    ErrorReceived?.Invoke("Ocorreu um erro do lado do website. Por favor tente efetuar esta operação novamente.");
                                    break;
                                }
                                // The success page is sent and the flag is cleared before parsing,
                                // so if parsing throws, the loop still ends but no event is
                                // raised.
                                OutputResourceHtmlAndCloseServer(context, "RalnoRa.Resources.html.success.html");
                                FaToken token = ExtractAutenticacaoTokenInfo(redirectData);
                                TokenReceived?.Invoke(token);
                            }
                        } catch (Exception ex) {
                            // A failure inside one request is logged and the loop continues while
                            // the flag is set.
                            Log.Write(ex);
                        }
                    }

                    // Reached by break or by the cleared flag; an HttpListenerException from Add
                    // or Start skips straight to the outer catch.
                    httpListener.Stop();
                    httpListener.Prefixes.Remove(Loopback);
                } catch (HttpListenerException e) {
                    Log.Write(e);
                }
            });
        }

        /// <summary>
        /// Works like OutputResourceHtmlAndCloseServer, but writes the given string as UTF-8
        /// instead of an embedded resource.
        /// </summary>
        static void OutputPureTextAndCloseServer(HttpListenerContext context, string textToOutput) {
            context.Response.ContentType = "text/html";
            using (MemoryStream memory = new MemoryStream(Encoding.UTF8.GetBytes(textToOutput))) {
                memory.CopyTo(context.Response.OutputStream);
            }
            context.Response.OutputStream.Close();
            _continueRunning = false;
        }

        static void OutputResourceHtml(HttpListenerContext context, string resourceFullPath) {
            // Resources come from the assembly that defines Log; an unknown name yields a null
            // stream, and CopyTo then throws into the loop's handler.
            var assembly = Assembly.GetAssembly(typeof(Log));
            context.Response.ContentType = "text/html";
            using (Stream resourceStream = assembly.GetManifestResourceStream(resourceFullPath)) {
                resourceStream.CopyTo(context.Response.OutputStream);
            }
            // Closing the output stream completes the response to the browser.
            context.Response.OutputStream.Close();
        }


        static void OutputResourceHtmlAndCloseServer(HttpListenerContext context, string resourceFullPath) {
            OutputResourceHtml(context, resourceFullPath);
            _continueRunning = false;
        }

        /// <summary>
        /// Example: "x#access_token=abc&amp;expires_in=3600&amp;s=1" gives sub
        /// "access_token=abc&amp;expires_in=3600&amp;s=1", whose text after "access_token" is
        /// "=abc&amp;...", so the token is "abc" and the expiry is now plus 3600 s. Each value must
        /// be followed by '&amp;', or IndexOf returns -1 and Substring throws; without '#' the
        /// whole string is searched.
        /// </summary>
        private FaToken ExtractAutenticacaoTokenInfo(string data) {
            data = Uri.UnescapeDataString(data);

            string sub = data.Substring(data.IndexOf('#') + 1);
            string accessTokenSub = sub.Split(new string[] { "access_token" }, StringSplitOptions.None)[1];
            string expireSub = sub.Split(new string[] { "expires_in" }, StringSplitOptions.None)[1];
            string accessToken = accessTokenSub.Substring(1, accessTokenSub.IndexOf('&') - 1);

            int secondsToExpire = Convert.ToInt32(expireSub.Substring(1, expireSub.IndexOf('&') - 1));
            var expirationDate = DateTime.Now.AddSeconds(secondsToExpire);

            return new FaToken {
                AccessToken = accessToken,
                ExpirationDate = expirationDate,
            };
        }

        /// <summary>
        /// Reports the static flag, which is shared by every instance.
        /// </summary>
        public bool IsRunning() {
            return _continueRunning;
        }

        /// <summary>
        /// Only clears the flag; the loop exits after its next request arrives.
        /// </summary>
        public void StopLocalServer() {
            _continueRunning = false;
        }



        /// <summary>
        /// Posts {"token": ...} as JSON; a non-success status returns null instead of throwing.
        /// </summary>
        public async Task<AttributeManagerCredentials> GetAttributeManagerCredentials(string token) {
            var parameters = new {
                token = token,
            };
            JObject paramsObject = JObject.FromObject(parameters);

            var client = new HttpClient();
            var response = await client.PostAsync(new Uri(BaseAttributeManagerUrl), new StringContent(paramsObject.ToString(), Encoding.UTF8, "application/json"));

            if (response.IsSuccessStatusCode) {
                return JsonConvert.DeserializeObject<AttributeManagerCredentials>(await response.Content.ReadAsStringAsync());
            }
            return null;
        }


        public async Task<List<FaAttribute>> GetAttributes(string token, string authenticationContextId) {
            // The lambda is async, so StartNew yields a task of a task; the double await unwraps
            // both.
            return await await Task.Factory.StartNew(async () => {
                int count = 0;
                var client = new HttpClient();
                // Makes up to 15 GETs, two seconds apart. It returns the first list in which every
                // Value is non-null, or null after the last attempt. A failed status and an
                // incomplete list each use up one attempt.
                while (count < 15) {
                    Console.WriteLine($"Currently on {count + 1} call");
                    var response = await client.GetAsync($"{BaseAttributeManagerUrl}/?token={token}&authenticationContextId={authenticationContextId}");
                    if (response.IsSuccessStatusCode) {
                        var attrs = JsonConvert.DeserializeObject<List<FaAttribute>>(await response.Content.ReadAsStringAsync());
                        if (attrs.All(attr => attr.Value != null)) {
                            return attrs;
                        }

                    }
                    count++;
                    Thread.Sleep(2000);
                }
                return null;
            });
        }


        /// <summary>
        /// Attribute URIs sent in the scope ahead of the SAFE attribute.
        /// </summary>
        private static class FAAttributes {
            public const string NIC = "http://interop.gov.pt/MDC/Cidadao/NIC";
            public const string NomeProprio = "http://interop.gov.pt/MDC/Cidadao/NomeProprio";
            public const string NomeApelido = "http://interop.gov.pt/MDC/Cidadao/NomeApelido";
            public const string DataValidade = "http://interop.gov.pt/MDC/Cidadao/DataValidade";
            public const string DataNascimento = "http://interop.gov.pt/MDC/Cidadao/DataNascimento";
        }



        public FunctionResponse<SafeAccount> ExtractSafeAccountFromAttributes(List<FaAttribute> attributes) {
            // Returns the first match; an attribute with a null Name checked before a match throws
            // outside the try.
            FaAttribute safeAttribute = attributes.Find(attr => attr.Name.Contains(SafeAccountCreationAttributePrefix));
            if (safeAttribute == null) {
                var response = new FunctionResponse<SafeAccount>(false);
                response.AppendError("Atributo de criação de conta SAFE não estava incluido na resposta. Por favor tente novamente.");
                return response;
            }

            try {
                var safeAccountResponse = new FunctionResponse<SafeAccount>(true);
                // Value holds the account as JSON; Identifier is a new Guid on every call.
                safeAccountResponse.ResponseData = JsonConvert.DeserializeObject<SafeAccount>(safeAttribute.Value);
                safeAccountResponse.ResponseData.Identifier = Guid.NewGuid();
                safeAccountResponse.ResponseData.SignatureLimit = _signatureLimit;
                safeAccountResponse.ResponseData.UserEmail = _userEmail;
                safeAccountResponse.ResponseData.UpdateTokenExpirationDates();
                return safeAccountResponse;
            } catch {
                var errorResponse = new FunctionResponse<SafeAccount>(false);
                var errorData = new { error_description = "" };
                var errorJson = JsonConvert.DeserializeAnonymousType(safeAttribute.Value, errorData);
                errorResponse.AppendError(errorJson.error_description);
                return errorResponse;
            }
        }
    }
}
