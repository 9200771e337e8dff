// Stand-in for the SIBS payment gateway (https://spg.example/api, test mode https://spg-test.example/api in the code)
// that RalnoRa.NET's Business/SIBS/SIBSPaymentAPI calls for SIBSPaymentManager, for MB WAY payments of a shop's account.
// It listens on 127.0.0.1 only; point the application settings SIBSServiceUri / SIBSTestServiceUri at
// http://127.0.0.1:<port>/api. Every call carries "Authorization: Bearer <token>" of an account the gateway knows
// (401 otherwise) and, where it has a body, that account's UserId. Replies are {Success, Data, StatusCode}; refusals
// are {Success: false, StatusCode, Report: [{Message}]} with a 4xx status.
//   POST   /api/payments/checkout          {UserId, MerchantTransactionId, Description, Amount, Currency}
//                                          -> a transaction "Pending" with its TransactionId, TransactionSignature, RowKey
//   POST   /api/payments/{id}/mbway         {UserId, CustomerPhone "351#9...", TransactionSignature} -> sent to the phone
//   GET    /api/payments/{rowKey}/status    -> the transaction; "Pending" until the phone pays it (Pay), then "Success"
//   DELETE /api/payments/{id}               drops an unpaid transaction (404 when unknown, 400 when paid)
//   POST   /api/backoffice/{CancellationPayment|RefundPayment}  {UserId, TransactionId, Description, Amount {Value,
//                                          Currency}} -> {PaymentStatus "Success", ...}; at most what was paid and not refunded
// The customer paying on the phone is the owner's call Pay(transactionId), or the line "pay TRANSACTIONID" on the console.
// It stands in as well for the Guita wallet service (setting GuitaServiceUri, default https://guita.example/api) that
// RalnoRa.NET's Business/Guita/GuitaPaymentAPI calls for ApiManager, with the same accounts' tokens. Each POST /api/transactions
// {service "wallet", type, ...} makes a request and answers 201 {location: its id}; GET /api/requests/{id} gives it with
// its status and status_reason (GT_2000 done, GT_4015 waiting, GT_4040 parent not found, GT_4007 parent already done,
// GT_1000/GT_1001 bad mobile/amount, GT_2002 wrong code). An "authorization" {mobile, amount} waits until a
// "confirmation" {parent_transaction_id, otp} gives the code the phone got (the owner's call GuitaOtp(id), or the line
// "otp ID"); a "refund" {parent_transaction_id} gives back a confirmed authorization once. Refusals are {code, message}.
// Run: mono PaymentGateway.exe TOKEN USERID [PORT]   (PORT defaults to 5090).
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

namespace Stubs.PaymentGateway
{
    public class PaymentGateway : HttpStandIn
    {
        private class Transaction
        {
            public string TransactionId, TransactionSignature, Description, PaymentMethod, Status = "Pending",
                Currency, UserId, RowKey, MerchantTransactionId, Phone;
            public decimal TotalAmount, Returned;
            public DateTime CreateDate;
        }

        private readonly Dictionary<string, string> _accounts = new Dictionary<string, string>();
        private readonly List<Transaction> _transactions = new List<Transaction>();
        private readonly Dictionary<string, JObject> _requests = new Dictionary<string, JObject>();

        public PaymentGateway(int port) : base(port)
        {
        }

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono PaymentGateway.exe TOKEN USERID [PORT]");
                return 2;
            }
            int port = args.Length > 2 ? int.Parse(args[2]) : 5090;
            var gateway = new PaymentGateway(port);
            gateway.AddAccount(args[0], args[1]);
            gateway.Start();
            Console.WriteLine("Payment gateway stand-in at http://127.0.0.1:{0}/api; type \"pay TRANSACTIONID\"", port);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && words[0] == "pay")
                    Console.WriteLine(gateway.Pay(words[1]) ? "paid" : "no MB WAY request pending for " + words[1]);
                if (words.Length == 2 && words[0] == "otp")
                    Console.WriteLine(gateway.GuitaOtp(words[1]) ?? "no authorization " + words[1]);
            }
            return 0;
        }

        /// <summary>An account of the gateway: the token its calls carry and its user id.</summary>
        public void AddAccount(string token, string userId)
        {
            lock (_transactions)
                _accounts[token] = userId;
        }

        /// <summary>The customer accepts on the phone: a transaction sent to a phone and still pending becomes paid.</summary>
        public bool Pay(string transactionId)
        {
            lock (_transactions)
            {
                var t = _transactions.FirstOrDefault(x => x.TransactionId == transactionId);
                if (t == null || t.Phone == null || t.Status != "Pending")
                    return false;
                t.Status = "Success";
                return true;
            }
        }

        /// <summary>The code the customer's phone got for a Guita authorization.</summary>
        public string GuitaOtp(string authorizationId)
        {
            lock (_transactions)
                return _requests.TryGetValue(authorizationId, out JObject r) ? (string)r["otp"] : null;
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
                string auth = context.Request.Headers["Authorization"] ?? "";
                lock (_transactions)
                {
                    if (!auth.StartsWith("Bearer ") || !_accounts.TryGetValue(auth.Substring(7), out string userId))
                    {
                        status = 401;
                        reply = "Invalid or expired token.";
                    }
                    else
                        reply = Answer(context.Request.HttpMethod, context.Request.Url.AbsolutePath.Trim('/').Split('/'),
                            body.Length > 0 ? JObject.Parse(body) : new JObject(), userId, ref status);
                }
            }
            catch (Exception ex)
            {
                status = 400;
                reply = ex.Message;
            }
            if (reply is string && status == 200)
                status = 400;
            bool guita = context.Request.Url.AbsolutePath.Contains("/transactions") || context.Request.Url.AbsolutePath.Contains("/requests/");
            if (guita && reply is string refusal)
                reply = new { code = status == 401 ? "GT_4012" : status == 404 ? "GT_4040" : "GT_4000", message = refusal };
            else if (guita && status == 200 && context.Request.HttpMethod == "POST")
                status = 201;
            reply = guita ? reply : reply is string message
                ? (object)new { Success = false, StatusCode = status, Report = new[] { new { Message = message } } }
                : new { Success = true, Data = reply, StatusCode = status };
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object Answer(string method, string[] path, JObject body, string userId, ref int status)
        {
            if (body["UserId"] != null && (string)body["UserId"] != userId)
            {
                status = 403;
                return "The user does not belong to this token.";
            }
            if (path.Length > 1 && (path[1] == "transactions" || path[1] == "requests"))
                return Wallet(method, path, body, ref status);
            string route = method + " " + string.Join("/", path.Skip(1).Select((p, i) => i == 1 && path[1] == "payments" && p != "checkout" ? "{id}" : p));
            Transaction t = path.Length > 2 ? _transactions.FirstOrDefault(x => x.UserId == userId && (x.TransactionId == path[2] || x.RowKey == path[2])) : null;
            if (route == "POST payments/checkout")
            {
                decimal amount = (decimal)body["Amount"];
                if (amount <= 0)
                    return "The amount must be greater than zero.";
                t = new Transaction
                {
                    TransactionId = Guid.NewGuid().ToString("N").Substring(0, 20), TransactionSignature = Guid.NewGuid().ToString("N"),
                    RowKey = Guid.NewGuid().ToString(), UserId = userId, MerchantTransactionId = (string)body["MerchantTransactionId"],
                    Description = (string)body["Description"], TotalAmount = amount, Currency = (string)body["Currency"], CreateDate = DateTime.Now
                };
                _transactions.Add(t);
                return View(t);
            }
            if (route.StartsWith("POST backoffice/"))
            {
                t = _transactions.FirstOrDefault(x => x.UserId == userId && x.TransactionId == (string)body["TransactionId"]);
                decimal value = (decimal)body["Amount"]["Value"];
                if (t == null || t.Status != "Success")
                    return "The transaction was not paid.";
                if (value <= 0 || value > t.TotalAmount - t.Returned)
                    return "The amount exceeds what is left of the payment.";
                t.Returned += value;
                return new
                {
                    TransactionId = Guid.NewGuid().ToString("N").Substring(0, 20), PaymentStatus = "Success", Amount = new { Value = value, t.Currency },
                    Merchant = new { t.MerchantTransactionId, OriginalTransaction = new { Id = t.TransactionId, Datetime = t.CreateDate } },
                    TransactionTimestamp = DateTime.Now.ToString("o", CultureInfo.InvariantCulture)
                };
            }
            if (t == null)
            {
                status = 404;
                return "Transaction not found.";
            }
            if (route == "POST payments/{id}/mbway")
            {
                if ((string)body["TransactionSignature"] != t.TransactionSignature)
                    return "Invalid transaction signature.";
                string phone = (string)body["CustomerPhone"] ?? "";
                if (!System.Text.RegularExpressions.Regex.IsMatch(phone, @"^\d{1,3}#\d{9}$"))
                    return "Invalid phone number.";
                if (t.Status != "Pending")
                    return "The transaction is " + t.Status + ".";
                t.Phone = phone;
                t.PaymentMethod = "MBWAY";
                return View(t);
            }
            if (route == "GET payments/{id}/status")
                return View(t);
            if (route == "DELETE payments/{id}")
            {
                if (t.Status == "Success")
                    return "A paid transaction is not deleted.";
                _transactions.Remove(t);
                return View(t);
            }
            status = 404;
            return "No such endpoint.";
        }

        private object Wallet(string method, string[] path, JObject body, ref int status)
        {
            if (method == "GET" && path.Length == 3 && path[1] == "requests")
            {
                if (_requests.TryGetValue(path[2], out JObject found))
                    return new JObject(found.Properties().Where(p => p.Name != "otp"));
                status = 404;
                return "Resource not found.";
            }
            string type = (string)body["type"];
            if (method != "POST" || path.Length != 2 || (string)body["service"] != "wallet" || !new[] { "authorization", "confirmation", "refund" }.Contains(type))
                return "Bad request: service and type are required.";
            var r = new JObject { ["id"] = Guid.NewGuid().ToString(), ["type"] = type, ["service"] = "wallet", ["status_datetime"] = DateTime.Now };
            _requests[(string)r["id"]] = r;
            string reason = "GT_2000";
            if (type == "authorization")
            {
                decimal amount = body["amount"]?.Type == JTokenType.Float || body["amount"]?.Type == JTokenType.Integer ? (decimal)body["amount"] : 0;
                r["mobile"] = (string)body["mobile"];
                r["amount"] = amount.ToString("0.00", CultureInfo.InvariantCulture);
                r["otp"] = new Random().Next(100000, 999999).ToString();
                reason = !System.Text.RegularExpressions.Regex.IsMatch((string)r["mobile"] ?? "", @"^9\d{8}$") ? "GT_1000" : amount <= 0 ? "GT_1001" : "GT_4015";
            }
            else
            {
                string parentId = (string)body["parent_transaction_id"] ?? "";
                r["parent_transaction_id"] = parentId;
                _requests.TryGetValue(parentId, out JObject parent);
                string parentReason = (string)parent?["status_reason"];
                if (parent == null || (string)parent["type"] != "authorization")
                    reason = "GT_4040";
                else if (type == "confirmation" && parentReason != "GT_4015" || type == "refund" && (parentReason != "GT_2000" || parent["refunded"] != null))
                    reason = "GT_4007";
                else if (type == "confirmation" && (string)body["otp"] != (string)parent["otp"])
                    reason = "GT_2002";
                else
                {
                    parent[type == "refund" ? "refunded" : "status_reason"] = type == "refund" ? (JToken)true : "GT_2000";
                    parent["status"] = type == "refund" ? "refunded" : "accepted";
                    r["amount"] = parent["amount"];
                }
            }
            r["status_reason"] = reason;
            r["status"] = reason == "GT_2000" ? "accepted" : reason == "GT_4015" ? "pending" : "rejected";
            return new { location = (string)r["id"] };
        }

        private static object View(Transaction t) => new
        {
            t.TransactionId, t.TransactionSignature, t.Description, t.PaymentMethod, t.Status, TotalAmount = t.TotalAmount,
            t.Currency, t.UserId, t.RowKey, t.CreateDate
        };
    }
}
