// Stand-in for the licensing web service that Utils/MyXDOldService.cs posts to (the maker's service
// cannot be had). It listens on 127.0.0.1 only and refuses every licence: each known operation gets
// the service's own error reply (a JSON array holding one object with a "success" field, which the
// client reads as "no boot data"), and anything else gets 403. No request is ever accepted.
// Run: mono LicensingService.exe [port]   (default 5081), then set the application setting
// MyXDServiceUri to http://127.0.0.1:<port>/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace LicensingService
{
    public static class Program
    {
        // The operations the client calls, appended to its base address.
        private static readonly HashSet<string> Operations = new HashSet<string>
        {
            "selectLicence", "updateLicence", "selectXDDateWork", "updateMyXDPAssword",
            "updateMobileSync", "updateUsedModules", "selectVerificationCode"
        };

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5081;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Licensing service stand-in on http://127.0.0.1:" + port + "/ (refuses every licence)");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string operation = context.Request.Url.AbsolutePath.Trim('/');
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            int status;
            string reason;
            if (context.Request.HttpMethod != "POST" || !Operations.Contains(operation))
            {
                status = 403;
                reason = "Unknown operation " + context.Request.HttpMethod + " /" + operation;
            }
            else if (string.IsNullOrEmpty(HttpUtility.ParseQueryString(body)["token"]))
            {
                status = 200;
                reason = "Missing token";
            }
            else
            {
                status = 200;
                reason = "Licence not recognised";
            }

            Console.WriteLine(DateTime.Now.ToString("s") + " " + context.Request.HttpMethod + " /" + operation + " -> " + status + " " + reason);

            string json = "[{\"success\":\"0\",\"message\":\"" + reason.Replace("\"", "'") + "\"}]";
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
