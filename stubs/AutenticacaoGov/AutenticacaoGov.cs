// Stand-in for the attribute manager of the Autenticacao.gov identity service (the code's
// https://autenticacao.gov.pt/oauthresourceserver/api/AttributeManager) that RalnoRa.NET's Service/FA/FAutenticacaoClient.cs
// asks for a signed-in citizen's attributes, among them the SAFE signature account created for a company.
// It listens on 127.0.0.1 only; point the application setting AutenticacaoGovAttributeManagerUri at
// http://127.0.0.1:<port>/oauthresourceserver/api/AttributeManager. The sign-in itself (the browser's OAuth step)
// is not played: the stand-in knows the one access token that sign-in gave and refuses any other.
//   POST {path}  {"token": ACCESS TOKEN}                 -> {token, authenticationContextId}, 401 for another token
//   GET  {path}/?token=T&authenticationContextId=C       -> [{name, value}]: the citizen's NIC, given name and surname,
//        and "http://interop.gov.pt/SAFE/createSignatureAccount?enterpriseNipc=NIPC" whose value is the new account
//        {accessToken, refreshToken (JWTs whose exp is 1 hour and 30 days away), accountExpirationDate (1 year), oauthToken};
//        401 for a token and context it did not give
// Run: mono AutenticacaoGov.exe ACCESSTOKEN NIC GIVENNAME SURNAME NIPC [PORT]   (PORT defaults to 5092).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.AutenticacaoGov
{
    public class AutenticacaoGov : HttpStandIn
    {
        private readonly string _accessToken, _nic, _givenName, _surname, _nipc;
        private readonly Dictionary<string, string> _contexts = new Dictionary<string, string>();
        private readonly byte[] _key = Guid.NewGuid().ToByteArray();

        public AutenticacaoGov(string accessToken, string nic, string givenName, string surname, string nipc, int port) : base(port)
        {
            _accessToken = accessToken;
            _nic = nic;
            _givenName = givenName;
            _surname = surname;
            _nipc = nipc;
        }

        public static int Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: mono AutenticacaoGov.exe ACCESSTOKEN NIC GIVENNAME SURNAME NIPC [PORT]");
                return 2;
            }
            int port = args.Length > 5 ? int.Parse(args[5]) : 5092;
            new AutenticacaoGov(args[0], args[1], args[2], args[3], args[4], port).Start();
            Console.WriteLine("Autenticacao.gov attribute manager stand-in at http://127.0.0.1:{0}/oauthresourceserver/api/AttributeManager", port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        protected override void Handle(HttpListenerContext context)
        {
            int status = 200;
            object reply;
            try
            {
                var request = context.Request;
                if (request.HttpMethod == "POST")
                {
                    string body;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    reply = Credentials((string)JObject.Parse(body)["token"], ref status);
                }
                else
                {
                    reply = Attributes(request.QueryString["token"], request.QueryString["authenticationContextId"], ref status);
                }
            }
            catch (Exception ex)
            {
                status = 400;
                reply = new { error_description = ex.Message };
            }
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object Credentials(string token, ref int status)
        {
            if (token != _accessToken)
            {
                status = 401;
                return new { error_description = "invalid token" };
            }
            string amToken = Guid.NewGuid().ToString("N"), contextId = Guid.NewGuid().ToString();
            lock (_contexts)
                _contexts[amToken] = contextId;
            return new { token = amToken, authenticationContextId = contextId };
        }

        private object Attributes(string token, string contextId, ref int status)
        {
            string known;
            lock (_contexts)
                _contexts.TryGetValue(token ?? "", out known);
            if (known == null || known != contextId)
            {
                status = 401;
                return new { error_description = "invalid token or authentication context" };
            }
            DateTime now = DateTime.UtcNow;
            var account = new
            {
                accessToken = Jwt(now.AddHours(1)),
                refreshToken = Jwt(now.AddDays(30)),
                accountExpirationDate = now.AddYears(1),
                oauthToken = Guid.NewGuid()
            };
            return new[]
            {
                new { name = "http://interop.gov.pt/MDC/Cidadao/NIC", value = _nic },
                new { name = "http://interop.gov.pt/MDC/Cidadao/NomeProprio", value = _givenName },
                new { name = "http://interop.gov.pt/MDC/Cidadao/NomeApelido", value = _surname },
                new { name = "http://interop.gov.pt/SAFE/createSignatureAccount?enterpriseNipc=" + _nipc, value = JsonConvert.SerializeObject(account) }
            };
        }

        /// <summary>
        /// An HS256 JWT of the citizen and company, signed with this run's own key, that expires at the given time.
        /// </summary>
        private string Jwt(DateTime expires)
        {
            long exp = (long)(expires - new DateTime(1970, 1, 1)).TotalSeconds;
            string header = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            string payload = Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { sub = _nic, nipc = _nipc, exp })));
            using (var hmac = new HMACSHA256(_key))
                return header + "." + payload + "." + Base64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(header + "." + payload)));
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
