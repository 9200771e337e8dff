// Stand-in for the Qero loyalty service (https://public-api-qero-saas.e-goi.com/v1/ in the code) that RalnoRa.NET's
// Business/QeroCommunication.cs calls for a store's clients, who are addressed by mobile number ("tele-<mobile>").
// It listens on 127.0.0.1 only; point the application setting QeroServiceUri at http://127.0.0.1:<port>/v1/.
// Every call must carry the store's key in the APIKEY header (401 otherwise); refusals are JSON {status, detail}.
//   POST /v1/clients/transaction/hold/tele-{m}         a movement: holds its amount_gross      -> {secondary_id, amount_gross}
//   POST /v1/clients/transaction/hold/cancel/tele-{m}  drops the client's hold                  -> {}
//   POST /v1/client/tele-{m}/movement                  BUY: earns one point per 100 of amount_net and ends the hold
//                                                      -> {secondary_id, points}; RETURN: takes back the points of the BUY
//                                                      its external_return_id names -> {external_return_id}
//                                                      A secondary_id seen before is refused: 400 "secondary_id already exists!"
//   POST /v1/client/tele-{m}/movement/manual           {points} added to the balance            -> {}
//   GET  /v1/client/tele-{m}/balance                   -> {points, available, total_gain}
// Run: mono QeroService.exe APIKEY [PORT]   (PORT defaults to 5085).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.QeroService
{
    public class QeroService : HttpStandIn
    {
        private class Client
        {
            public decimal Points, TotalGain;
            public int Held;
            public Dictionary<string, decimal> Buys = new Dictionary<string, decimal>();
        }

        private readonly string _apiKey;
        private readonly Dictionary<string, Client> _clients = new Dictionary<string, Client>();
        private readonly HashSet<string> _secondaryIds = new HashSet<string>();

        public QeroService(string apiKey, int port) : base(port)
        {
            _apiKey = apiKey;
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono QeroService.exe APIKEY [PORT]");
                return 2;
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 5085;
            new QeroService(args[0], port).Start();
            Console.WriteLine("Qero service stand-in at http://127.0.0.1:{0}/v1/", port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        protected override void Handle(HttpListenerContext context)
        {
            int status = 200;
            object reply;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                if (context.Request.Headers["APIKEY"] != _apiKey)
                {
                    status = 401;
                    reply = "invalid api key";
                }
                else
                {
                    lock (_clients)
                        reply = Answer(context.Request.HttpMethod, context.Request.Url.AbsolutePath.Trim('/').Split('/'),
                            body.Length > 0 ? JObject.Parse(body) : new JObject(), ref status);
                }
            }
            catch (Exception ex)
            {
                status = 400;
                reply = ex.Message;
            }
            if (reply is string detail)
                reply = new { status, detail };
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object Answer(string method, string[] path, JObject body, ref int status)
        {
            string tele = path.LastOrDefault(p => p.StartsWith("tele-")) ?? "";
            Client client = null;
            if (tele.Length > 5 && !_clients.TryGetValue(tele.Substring(5), out client))
                _clients[tele.Substring(5)] = client = new Client();
            string route = string.Join("/", path.Where(p => p != tele));
            string secondaryId = (string)body["secondary_id"];

            if (client == null)
            {
                status = 404;
                return "not found";
            }
            if (method == "GET" && route == "v1/client/balance")
                return new { points = client.Points, available = client.Points, total_gain = client.TotalGain };
            if (method != "POST")
            {
                status = 404;
                return "not found";
            }
            if ((route == "v1/clients/transaction/hold" || route == "v1/client/movement") && _secondaryIds.Contains(secondaryId ?? ""))
            {
                status = 400;
                return "secondary_id already exists!";
            }
            switch (route)
            {
                case "v1/clients/transaction/hold":
                    client.Held = (int)body["amount_gross"];
                    return new { secondary_id = secondaryId, amount_gross = client.Held };
                case "v1/clients/transaction/hold/cancel":
                    client.Held = 0;
                    return new { };
                case "v1/client/movement/manual":
                    decimal manual = decimal.Parse((string)body["points"], CultureInfo.InvariantCulture);
                    client.Points += manual;
                    client.TotalGain += Math.Max(manual, 0);
                    return new { };
                case "v1/client/movement":
                    if ((string)body["type"] == "BUY")
                    {
                        decimal points = (int)body["amount_net"] / 100m;
                        _secondaryIds.Add(secondaryId ?? "");
                        client.Buys[secondaryId ?? ""] = points;
                        client.Points += points;
                        client.TotalGain += points;
                        client.Held = 0;
                        return new { secondary_id = secondaryId, points };
                    }
                    string returned = (string)body["external_return_id"] ?? "";
                    if ((string)body["type"] != "RETURN" || !client.Buys.TryGetValue(returned, out decimal bought))
                    {
                        status = 400;
                        return "purchase not found";
                    }
                    client.Buys.Remove(returned);
                    client.Points -= bought;
                    return new { external_return_id = returned };
            }
            status = 404;
            return "not found";
        }
    }
}
