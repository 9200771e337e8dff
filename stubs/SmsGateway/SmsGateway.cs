// Stand-in for the SMS gateway (https://203.0.113.10/sms/ in the code) and its panel (https://smspanel.example/) that
// RalnoRa.NET's Business/SMS/SmsManager.cs calls, and for the page NetworkUtils.CheckForInternetConnection asks. It listens on
// 127.0.0.1 only; point the application settings SmsGatewayUrl at http://127.0.0.1:<port>/sms/, SmsPanelUrl and
// InternetCheckUrl at http://127.0.0.1:<port>/. Every call is a form POST and gets JSON {Result, ErrorCode, ErrorDesc, ...}
// (ErrorCode 0 done, 1 unknown account, token or key, 2 not enough credits):
//   GET  /                                  200 (the internet check)
//   POST /WLAPI/getAPIKey.php               account, token = SHA1(VAT + "-" + yyyy-MM-dd) -> APIKey (the same one each time)
//   POST /sms/API/getAvailableCredits.php   account, licensekey -> AvailableCreditsInfo [{Acquired, Consumed, Scheduled,
//                                           AvailableCreditsWithoutScheduled, AvailableCredits}]
//   POST /sms/API/sendSMS.php               account, licensekey, phoneNumber (comma-separated), messageText, [startDate]:
//                                           costs one credit per number per 160 characters; a startDate schedules it
//                                           -> SMSIDs [{SMSID, SMSReceiverNumber}], LastSMSID, NrOfInsertedMessages
//   POST /sms/admin/WLAPI/getMB.php         account, licensekey -> MBRefs: one per credit package, {Volume, UnitPrice, Type,
//                                           Desc, RefMB {Entidade, Referencia, Valor}} with the reference's check digits
//   POST /sms/admin/WLAPI/changePassword.php  username, licensekey, password -> the account's new panel password
//   POST /sms/API/transferCredits.php       account, licensekey, username (another account), packageID (1-based
//                                           package) -> moves the package's volume of credits to that account
// Any other .php call gets ErrorCode 99 (the partner calls createSubUser and getMBPayments are not served).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Stubs.SmsGateway
{
    public class SmsGateway : HttpStandIn
    {
        private class Account
        {
            public string Number, Vat, ApiKey, Password;
            public int Index, Acquired, Consumed, Scheduled;
        }

        private static readonly int[] MbWeights = { 51, 73, 17, 89, 38, 62, 45, 53, 15, 50, 5, 49, 34, 81, 76, 27, 90, 9, 30, 3 };
        private readonly List<Account> _accounts = new List<Account>();
        private readonly List<Tuple<int, decimal>> _packages = new List<Tuple<int, decimal>>();
        private readonly object _lock = new object();
        private int _lastSmsId;

        public SmsGateway(int port) : base(port)
        {
            Port = port;
        }

        public int Port { get; }

        public string BaseUrl => $"http://127.0.0.1:{Port}/";

        /// <summary>The payment entity of the MB references.</summary>
        public string Entity { get; set; } = "11249";

        public void AddAccount(string number, string vat, int credits) =>
            _accounts.Add(new Account { Number = number, Vat = vat, Acquired = credits, Index = _accounts.Count + 1 });

        public void AddPackage(int volume, decimal unitPrice) => _packages.Add(Tuple.Create(volume, unitPrice));

        protected override void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                object reply;
                if (context.Request.HttpMethod == "GET" && path == "/")
                {
                    reply = new { Result = "OK" };
                }
                else
                {
                    Dictionary<string, string> form;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        form = reader.ReadToEnd().Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2))
                            .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
                    lock (_lock)
                        reply = Answer(path, form);
                }
                if (reply == null)
                {
                    response.StatusCode = 404;
                }
                else
                {
                    byte[] body = Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(reply,
                        new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii }));
                    response.ContentType = "application/json";
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception)
            {
                response.StatusCode = 500;
            }
            response.Close();
        }

        private object Answer(string path, Dictionary<string, string> form)
        {
            string Get(string key) => form.TryGetValue(key, out var value) ? value : "";
            Account account = _accounts.FirstOrDefault(a => a.Number == (form.ContainsKey("account") ? Get("account") : Get("username")));

            if (path == "/WLAPI/getAPIKey.php")
            {
                string date = DateTime.Now.ToString("yyyy-MM-dd");
                if (account == null || Get("token") != Sha1(account.Vat + "-" + date))
                    return Refused();
                account.ApiKey = account.ApiKey ?? Guid.NewGuid().ToString("N");
                return new { Result = "OK", ErrorCode = 0, APIKey = account.ApiKey };
            }

            if (account == null || account.ApiKey == null || Get("licensekey") != account.ApiKey)
                return path.EndsWith(".php") ? Refused() : null;
            int free = account.Acquired - account.Consumed;

            switch (path)
            {
                case "/sms/API/getAvailableCredits.php":
                    return new
                    {
                        Result = "OK", ErrorCode = 0,
                        AvailableCreditsInfo = new[]
                        {
                            new
                            {
                                account.Acquired, account.Consumed, account.Scheduled, AvailableCreditsWithoutScheduled = free,
                                AvailableCredits = (free - account.Scheduled).ToString(CultureInfo.InvariantCulture)
                            }
                        }
                    };
                case "/sms/API/sendSMS.php":
                    string[] numbers = Get("phoneNumber").Split(',').Where(n => n.Length > 0).ToArray();
                    int cost = numbers.Length * Math.Max(1, (Get("messageText").Length + 159) / 160);
                    if (numbers.Length == 0 || cost > free - account.Scheduled)
                        return new { Result = "NOK", ErrorCode = 2, ErrorDesc = "not enough credits" };
                    if (Get("startDate").Length > 0)
                        account.Scheduled += cost;
                    else
                        account.Consumed += cost;
                    var ids = numbers.Select(n => new { SMSID = (++_lastSmsId).ToString(), SMSReceiverNumber = n }).ToList();
                    return new { Result = "OK", ErrorCode = 0, SMSIDs = ids, LastSMSID = ids.Last().SMSID, NrOfInsertedMessages = ids.Count };
                case "/sms/admin/WLAPI/getMB.php":
                    var refs = _packages.Select((p, i) =>
                    {
                        decimal amount = p.Item1 * p.Item2;
                        string reference = account.Index.ToString("D4") + (i + 1).ToString("D3");
                        return new
                        {
                            Volume = p.Item1, UnitPrice = p.Item2, Type = "SMS", Desc = p.Item1 + " SMS",
                            RefMB = new
                            {
                                Entidade = Entity, Referencia = reference + CheckDigits(reference, amount),
                                Valor = amount.ToString("0.00", CultureInfo.InvariantCulture)
                            }
                        };
                    }).ToList();
                    return new { Result = "OK", ErrorCode = 0, MBRefs = refs };
                case "/sms/admin/WLAPI/changePassword.php":
                    account.Password = Get("password");
                    return new { Result = "OK", ErrorCode = 0 };
                case "/sms/API/transferCredits.php":
                    Account subUser = _accounts.FirstOrDefault(a => a.Number == Get("username"));
                    int.TryParse(Get("packageID"), out int package);
                    if (subUser == null || package < 1 || package > _packages.Count)
                        return Refused();
                    if (_packages[package - 1].Item1 > free - account.Scheduled)
                        return new { Result = "NOK", ErrorCode = 2, ErrorDesc = "not enough credits" };
                    account.Consumed += _packages[package - 1].Item1;
                    subUser.Acquired += _packages[package - 1].Item1;
                    return new { Result = "OK", ErrorCode = 0 };
            }
            return path.EndsWith(".php") ? new { Result = "NOK", ErrorCode = 99, ErrorDesc = "unknown call" } : null;
        }

        private static object Refused() => new { Result = "NOK", ErrorCode = 1, ErrorDesc = "invalid account, token or key" };

        private static string Sha1(string text)
        {
            using (var sha1 = SHA1.Create())
                return string.Concat(sha1.ComputeHash(Encoding.ASCII.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        /// <summary>The two check digits of an MB reference: entity, reference and amount in cents, weighted, mod 97.</summary>
        private string CheckDigits(string reference, decimal amount)
        {
            string digits = Entity + reference + ((long)Math.Round(amount * 100)).ToString("D8");
            int sum = digits.Select((c, i) => (c - '0') * MbWeights[i]).Sum();
            return (98 - sum % 97).ToString("D2");
        }
    }
}
