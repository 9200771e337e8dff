// Stand-in for the FE-AP e-invoicing access point (https://svc.feap.gov.pt/Doc.WebApi.Services/api in the code, and
// its testing twin https://ppr-svc.feap.gov.pt/...) that RalnoRa.NET's Service/Jallanor/JallanorClient.cs calls to send a
// UBL document and read how its processing ended. It listens on 127.0.0.1 only; point the application settings
// JallanorServiceUri and JallanorTestingServiceUri at http://127.0.0.1:<port>/Doc.WebApi.Services/api.
// Replies are JSON {CorrelationId, IsValid, Errors [{Code, Field, Values}], Data}.
//   POST .../api/Account/token   {username, password}: the account the stand-in was given -> Data = a new bearer token;
//                                any other -> 401
//   POST .../api/async/plain/ProcessDocument/country/{country}/{type}/{dryRun}   (Bearer token, UBL XML body):
//                                the XML must parse, its root be {type} (Invoice, CreditNote, DebitNote) in the UBL
//                                namespace, and carry ID, IssueDate, supplier and customer, else IsValid false with
//                                the errors; otherwise Data = the process id. The process then checks the totals
//                                (EN 16931 BR-CO-10/13/15/16: lines = LineExtensionAmount; TaxExclusive = lines -
//                                allowances + charges; TaxInclusive = TaxExclusive + tax; Payable = TaxInclusive -
//                                prepaid + rounding).
//   GET  .../api/AsyncProcessesMonitor/processDocument/result/{id}   (Bearer token) -> {id, status: FINISHED | ERROR,
//                                errors}; 404 for a process it does not know
// A call without a token it issued gets 401. Run: mono EInvoicingService.exe USERNAME PASSWORD [PORT]  (PORT 5086).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.EInvoicingService
{
    public class EInvoicingService : HttpStandIn
    {
        private const string Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        private const string Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
        private static readonly string[] Types = { "Invoice", "CreditNote", "DebitNote" };

        private readonly string _username, _password;
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly Dictionary<Guid, List<string>> _processes = new Dictionary<Guid, List<string>>();

        public EInvoicingService(string username, string password, int port) : base(port)
        {
            _username = username;
            _password = password;
        }

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono EInvoicingService.exe USERNAME PASSWORD [PORT]");
                return 2;
            }
            int port = args.Length > 2 ? int.Parse(args[2]) : 5086;
            new EInvoicingService(args[0], args[1], port).Start();
            Console.WriteLine("E-invoicing access point stand-in at http://127.0.0.1:{0}/Doc.WebApi.Services/api", port);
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
                string path = context.Request.Url.AbsolutePath;
                string route = path.Substring(path.IndexOf("/api/", StringComparison.OrdinalIgnoreCase) + 5);
                lock (_tokens)
                    reply = Answer(context.Request.HttpMethod, route.Split('/'), context.Request.Headers["Authorization"], body, ref status);
            }
            catch (Exception ex)
            {
                status = 400;
                reply = Response(false, null, Error("BadRequest", "", ex.Message));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static object Error(string code, string field, params string[] values) => new { Code = code, Field = field, Values = values };

        private static object Response(bool valid, string data, params object[] errors) =>
            new { CorrelationId = Guid.NewGuid(), IsValid = valid, Errors = errors, Data = data };

        private object Answer(string method, string[] route, string authorization, string body, ref int status)
        {
            if (method == "POST" && string.Join("/", route) == "Account/token")
            {
                JObject login = JObject.Parse(body);
                if ((string)login["username"] != _username || (string)login["password"] != _password)
                {
                    status = 401;
                    return Response(false, null, Error("InvalidCredentials", "username"));
                }
                string token = Guid.NewGuid().ToString("N");
                _tokens.Add(token);
                return Response(true, token);
            }
            if (authorization == null || !authorization.StartsWith("Bearer ") || !_tokens.Contains(authorization.Substring(7)))
            {
                status = 401;
                return Response(false, null, Error("Unauthorized", "Authorization"));
            }
            if (method == "POST" && route.Length == 7 && route[0] == "async" && route[2] == "ProcessDocument")
            {
                var errors = new List<object>();
                XDocument document = null;
                try
                {
                    document = XDocument.Parse(body);
                }
                catch (Exception ex)
                {
                    errors.Add(Error("InvalidXml", "", ex.Message));
                }
                string type = route[5];
                if (route[4].Length != 2)
                    errors.Add(Error("InvalidCountry", "country", route[4]));
                if (!Types.Contains(type))
                    errors.Add(Error("InvalidDocumentType", "type", type));
                else if (document != null && document.Root.Name != XName.Get(type, $"urn:oasis:names:specification:ubl:schema:xsd:{type}-2"))
                    errors.Add(Error("DocumentTypeMismatch", "type", type, document.Root.Name.ToString()));
                if (document != null)
                {
                    foreach (XName field in new[] { XName.Get("ID", Cbc), XName.Get("IssueDate", Cbc),
                                 XName.Get("AccountingSupplierParty", Cac), XName.Get("AccountingCustomerParty", Cac) })
                        if (document.Root.Element(field) == null)
                            errors.Add(Error("RequiredField", field.LocalName));
                }
                if (errors.Count > 0)
                    return Response(false, null, errors.ToArray());
                Guid id = Guid.NewGuid();
                _processes[id] = CheckTotals(document.Root, type);
                return Response(true, id.ToString());
            }
            if (method == "GET" && route.Length == 4 && route[0] == "AsyncProcessesMonitor" && Guid.TryParse(route[3], out Guid process)
                && _processes.TryGetValue(process, out List<string> failures))
                return new { id = process, status = failures.Count == 0 ? "FINISHED" : "ERROR", errors = failures };
            status = 404;
            return Response(false, null, Error("NotFound", "", string.Join("/", route)));
        }

        private static List<string> CheckTotals(XElement root, string type)
        {
            decimal Amount(XElement parent, string name) =>
                decimal.Parse((string)parent?.Element(XName.Get(name, Cbc)) ?? "0", CultureInfo.InvariantCulture);
            XElement total = root.Element(XName.Get(type == "DebitNote" ? "RequestedMonetaryTotal" : "LegalMonetaryTotal", Cac));
            decimal lines = root.Elements(XName.Get(type + "Line", Cac)).Sum(l => Amount(l, "LineExtensionAmount"));
            // This stub adds up every TaxTotal, while EN 16931 takes the tax amount for BR-CO-15
            // only from the TaxTotal in the document currency. So a document that also carries a
            // TaxTotal in the tax currency fails here.
            decimal tax = root.Elements(XName.Get("TaxTotal", Cac)).Sum(t => Amount(t, "TaxAmount"));
            var failures = new List<string>();
            if (total == null)
                failures.Add("BR-12: the document totals are missing");
            else
            {
                if (lines != Amount(total, "LineExtensionAmount"))
                    failures.Add("BR-CO-10: the sum of the line net amounts is not LineExtensionAmount");
                decimal exclusive = Amount(total, "LineExtensionAmount") - Amount(total, "AllowanceTotalAmount") + Amount(total, "ChargeTotalAmount");
                if (exclusive != Amount(total, "TaxExclusiveAmount"))
                    failures.Add("BR-CO-13: TaxExclusiveAmount is not the lines less allowances plus charges");
                if (Amount(total, "TaxExclusiveAmount") + tax != Amount(total, "TaxInclusiveAmount"))
                    failures.Add("BR-CO-15: TaxInclusiveAmount is not TaxExclusiveAmount plus the tax");
                if (Amount(total, "TaxInclusiveAmount") - Amount(total, "PrepaidAmount") + Amount(total, "PayableRoundingAmount") != Amount(total, "PayableAmount"))
                    failures.Add("BR-CO-16: PayableAmount is not TaxInclusiveAmount less the prepaid amount");
            }
            return failures;
        }
    }
}
