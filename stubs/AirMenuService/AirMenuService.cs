// Stand-in for the AirMenu online ordering service (its address is not in the code) that RalnoRa.NET's
// Entities/AirMenu/AirMenuAPI.cs calls. It listens on 127.0.0.1 only and keeps the accounts of a file
// ACCOUNTS, one a line: "user password enterpriseId tableCount [enterpriseId tableCount ...]".
//   POST /login            {"username","password"}        -> {"sessionId"}; a wrong login gets {"sessionId":null}
//   POST /tables/qrcodes   {"enterpriseId","sessionId"}   -> [{"TableId","Url"}] for tables 1..tableCount of an
//                                                             enterprise of the session's account; 403 otherwise
// Run: mono AirMenuService.exe ACCOUNTS [PORT]   (PORT defaults to 5083), then set the application setting
// AirMenuServiceUri to http://127.0.0.1:<port>/. A test starts it in-process with the accounts' lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.AirMenuService
{
    public class AirMenuService : HttpStandIn
    {
        private class Account
        {
            public string Password;
            public Dictionary<string, int> Tables = new Dictionary<string, int>();
        }

        private readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();
        private readonly string _baseUrl;

        public AirMenuService(IEnumerable<string> accounts, int port) : base(port)
        {
            _baseUrl = "http://127.0.0.1:" + port + "/";
            foreach (string line in accounts)
            {
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2)
                    continue;
                var account = new Account { Password = parts[1] };
                for (int i = 2; i + 1 < parts.Length; i += 2)
                    account.Tables[parts[i]] = int.Parse(parts[i + 1]);
                Accounts[parts[0]] = account;
            }
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono AirMenuService.exe ACCOUNTS [PORT]");
                return 2;
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 5083;
            var service = new AirMenuService(File.ReadAllLines(args[0]), port);
            service.Start();
            Console.WriteLine("AirMenu service stand-in at {0}, {1} accounts", service._baseUrl, service.Accounts.Count);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        protected override void Handle(HttpListenerContext context)
        {
            try
            {
                lock (Sessions)
                    Answer(context);
            }
            catch (Exception ex)
            {
                Reply(context, 400, JsonConvert.SerializeObject(new { error = ex.Message }));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            if (context.Request.HttpMethod != "POST")
            {
                Reply(context, 405, "");
                return;
            }

            JObject body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = JObject.Parse(reader.ReadToEnd());

            if (path == "login")
            {
                string user = (string)body["username"];
                Account account;
                string sessionId = null;
                if (user != null && Accounts.TryGetValue(user, out account) && account.Password == (string)body["password"])
                {
                    sessionId = Guid.NewGuid().ToString("N");
                    Sessions[sessionId] = user;
                }
                Reply(context, 200, JsonConvert.SerializeObject(new { sessionId }));
            }
            else if (path == "tables/qrcodes")
            {
                string sessionId = (string)body["sessionId"] ?? "";
                string enterpriseId = (string)body["enterpriseId"] ?? "";
                string user;
                int tables;
                if (!Sessions.TryGetValue(sessionId, out user) || !Accounts[user].Tables.TryGetValue(enterpriseId, out tables))
                {
                    Reply(context, 403, "");
                    return;
                }
                var urls = Enumerable.Range(1, tables).Select(t => new
                {
                    TableId = t,
                    Url = _baseUrl + "menu/" + Uri.EscapeDataString(enterpriseId) + "/" + t
                });
                Reply(context, 200, JsonConvert.SerializeObject(urls));
            }
            else
            {
                Reply(context, 404, "");
            }
        }

        private static void Reply(HttpListenerContext context, int status, string json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
