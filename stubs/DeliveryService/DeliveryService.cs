// Stand-in for the Glovo business (B2B) API (https://api.glovoapp.com in the code) that RalnoRa.NET's
// Business/Glovo/GlovoComunication.cs calls to price, post, read, list and cancel courier orders for a store.
// It listens on 127.0.0.1 only; point the application setting GlovoServiceUri at http://127.0.0.1:<port>.
// Every call must carry the store's key and secret as HTTP Basic credentials (401 otherwise); refusals are
// JSON {error: {message}}. Addresses are {type: PICKUP|DELIVERY, lat, lon, label, ...}, the first the pick-up.
//   POST /b2b/orders/estimate      -> {total: {amount, currency}}: 500 cents and 100 a started km of the route
//   POST /b2b/orders               -> the order: a new id and code, state SCHEDULED when a scheduleTime is
//                                     given and ACTIVE otherwise, with the request's description, reference, addresses
//   GET  /b2b/orders/{id}          -> the order (404 when unknown)
//   GET  /b2b/orders?limit=&offset= -> the orders in the order they were posted, paged
//   POST /b2b/orders/{id}/cancel   -> the order, now CANCELED; an order already CANCELED is refused (409)
// Run: mono DeliveryService.exe KEY SECRET [PORT]   (PORT defaults to 5086).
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

namespace Stubs.DeliveryService
{
    public class DeliveryService : HttpStandIn
    {
        private readonly string _authorization;
        private readonly List<JObject> _orders = new List<JObject>();

        public DeliveryService(string key, string secret, int port) : base(port)
        {
            _authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(key + ":" + secret));
        }

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono DeliveryService.exe KEY SECRET [PORT]");
                return 2;
            }
            int port = args.Length > 2 ? int.Parse(args[2]) : 5086;
            new DeliveryService(args[0], args[1], port).Start();
            Console.WriteLine("Delivery platform stand-in at http://127.0.0.1:{0}/b2b/", port);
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
                if (context.Request.Headers["Authorization"] != _authorization)
                {
                    status = 401;
                    reply = "invalid credentials";
                }
                else
                {
                    lock (_orders)
                        reply = Answer(context.Request.HttpMethod, context.Request.Url.AbsolutePath.Trim('/').Split('/'),
                            context.Request.QueryString, body.Length > 0 ? JObject.Parse(body) : new JObject(), ref status);
                }
            }
            catch (Exception ex)
            {
                status = 400;
                reply = ex.Message;
            }
            if (reply is string message)
                reply = new { error = new { message } };
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object Answer(string method, string[] path, System.Collections.Specialized.NameValueCollection query, JObject body, ref int status)
        {
            if (path.Length < 2 || path[0] != "b2b" || path[1] != "orders")
            {
                status = 404;
                return "not found";
            }
            if (path.Length == 2 && method == "GET")
            {
                int limit = int.Parse(query["limit"] ?? "10"), offset = int.Parse(query["offset"] ?? "0");
                return _orders.Skip(offset).Take(limit).ToList();
            }
            if (path.Length == 2 && method == "POST")
            {
                Route(body);
                var order = new JObject
                {
                    ["id"] = (_orders.Count + 1).ToString(CultureInfo.InvariantCulture),
                    ["code"] = "GV" + (_orders.Count + 1).ToString("D6", CultureInfo.InvariantCulture),
                    ["state"] = string.IsNullOrEmpty((string)body["scheduleTime"]) ? "ACTIVE" : "SCHEDULED",
                    ["scheduleTime"] = body["scheduleTime"],
                    ["description"] = body["description"],
                    ["reference"] = body["reference"],
                    ["addresses"] = body["addresses"]
                };
                _orders.Add(order);
                return order;
            }
            if (path.Length == 3 && method == "POST" && path[2] == "estimate")
            {
                double metres = 0;
                var points = Route(body);
                for (int i = 1; i < points.Count; i++)
                    metres += Distance(points[i - 1], points[i]);
                int amount = 500 + 100 * (int)Math.Ceiling(metres / 1000);
                return new { total = new { amount = amount.ToString(CultureInfo.InvariantCulture), currency = "EUR" } };
            }
            JObject found = _orders.FirstOrDefault(o => (string)o["id"] == path[2]);
            if (found == null)
            {
                status = 404;
                return "order not found";
            }
            if (path.Length == 3 && method == "GET")
                return found;
            if (path.Length == 4 && method == "POST" && path[3] == "cancel")
            {
                if ((string)found["state"] == "CANCELED")
                {
                    status = 409;
                    return "order already canceled";
                }
                found["state"] = "CANCELED";
                return found;
            }
            status = 404;
            return "not found";
        }

        // The addresses as points: one PICKUP first, then at least one DELIVERY.
        private static List<double[]> Route(JObject body)
        {
            var addresses = (body["addresses"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            if (addresses.Count < 2 || (string)addresses[0]["type"] != "PICKUP" || addresses.Skip(1).Any(a => (string)a["type"] != "DELIVERY"))
                throw new ArgumentException("addresses must be one PICKUP followed by DELIVERY addresses");
            return addresses.Select(a => new[] { double.Parse((string)a["lat"], CultureInfo.InvariantCulture), double.Parse((string)a["lon"], CultureInfo.InvariantCulture) }).ToList();
        }

        private static double Distance(double[] a, double[] b)
        {
            double rad = Math.PI / 180, dLat = (b[0] - a[0]) * rad, dLon = (b[1] - a[1]) * rad;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(a[0] * rad) * Math.Cos(b[0] * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
        }
    }
}
