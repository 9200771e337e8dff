namespace RalnoRa.Business
{
    using System;
    using System.IO;
    using System.Net;
    using System.Threading;
    using Utils;

    public class DropboxLocalServer
    {
        private static Thread serverThread = null;
        private static bool continueRunning = false;
        /// <summary>
        /// Static, so one listener and one port binding are shared by every instance.
        /// </summary>
        private static HttpListener httpListener = new HttpListener();
        public event OAuth2ResponseReceived ResponseReceived;
        private readonly Uri JSRedirectUri = new Uri("http://127.0.0.1:52475/token");

        private void StartServer()
        {
            try
            {
                continueRunning = true;
                httpListener.Prefixes.Add("http://127.0.0.1:52475/");
                httpListener.Start();
                // GetContext blocks until a request arrives, so the flag is checked only between
                // requests.
                while (continueRunning)
                {
                    try
                    {
                        HttpListenerContext context = httpListener.GetContext();
                        if (context.Request.Url.AbsolutePath == DropboxManager.RedirectUri.AbsolutePath)
                        {
                            context.Response.ContentType = "text/html";
                            using (FileStream fileStream = File.OpenRead("index.html"))
                            {
                                fileStream.CopyTo(context.Response.OutputStream);
                            }
                            context.Response.OutputStream.Close();
                        }
                        else if (context.Request.Url.AbsolutePath == JSRedirectUri.AbsolutePath)
                        {
                            // The value must be an absolute URL, or the Uri constructor throws;
                            // the catch below then gives subscribers null.
                            Uri url = new Uri(context.Request.QueryString["url_with_fragment"]);
                            if (ResponseReceived != null)
                            {
                                ResponseReceived(this, url);
                            }
                            context.Response.ContentType = "text/html";
                            using (FileStream fileStream = File.OpenRead("success.html"))
                            {
                                fileStream.CopyTo(context.Response.OutputStream);
                            }
                            context.Response.OutputStream.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                        if (ResponseReceived != null)
                        {
                            ResponseReceived(this, null);
                        }
                    }
                }
            }
            catch (HttpListenerException ex)
            {
                Log.Write(ex);
                continueRunning = false;
                if (ResponseReceived != null)
                {
                    ResponseReceived(this, null);
                }
            }
        }

        public void Start()
        {
            Thread thread = new Thread(() =>
            {
                StartServer();
            });
            thread.Start();
        }

        /// <summary>
        /// Stops the shared listener and clears the running flag that IsRunning reports.
        /// </summary>
        public void Stop()
        {
            httpListener.Stop();
            continueRunning = false;
            if (serverThread != null)
            {
                serverThread.Abort();
            }
        }

        public bool IsRunning
        {
            get
            {
                return continueRunning;
            }
        }
    }
}
