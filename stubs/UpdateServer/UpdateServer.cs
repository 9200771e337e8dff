// Stand-in for the update server (https://updater.example/api in the code) that RalnoRa.NET's XDUpdateManager and
// XDUpdaterTools and the updater's XDUpdaterLibrary call. It listens on 127.0.0.1 only and serves, from a folder
// laid out as ROOT/<app or product id>/<version>/<files, in their folders under the base path>:
//   GET /api/version/current/{app}                      the highest version, as a plain number (0 when none)
//   GET /api/Downloader/newerThan?xdProduct=A&version=N  JSON list [{FileName, Url, CheckSum}] of the files of every
//                                                       version above N, each file from the newest version holding it
//   GET /api/Downloader/newerThan?xdProduct=A&packCheckSum=C
//                                                       the files of the highest version, or none when C is the MD5 of
//                                                       a zero byte followed by those files in ordinal name order
//   GET /api/Downloader/file/{app}/{version}/{path}      a file's bytes
//   GET /api/Products                                   JSON list [{Id}] of the apps or products it has folders for
//   GET /api/Products/{id}/Files?operatingSystem=O       JSON list [{FileLocation}] of the highest version's files
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Stubs.UpdateServer
{
    public class UpdateServer : IDisposable
    {
        private readonly string _root;
        private readonly HttpListener _listener = new HttpListener();
        private Thread _thread;

        public UpdateServer(string root, int port)
        {
            _root = Path.GetFullPath(root);
            Port = port;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public int Port { get; }

        public string BaseUrl => $"http://127.0.0.1:{Port}/api";

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath.Trim('/');
                var parts = path.Split('/');
                var query = context.Request.QueryString;
                if (parts.Length == 4 && Is(parts[0], "api") && Is(parts[1], "version") && Is(parts[2], "current"))
                {
                    Write(response, "text/plain", Encoding.UTF8.GetBytes(Versions(parts[3]).DefaultIfEmpty(0).Max().ToString()));
                }
                else if (parts.Length == 3 && Is(parts[0], "api") && Is(parts[1], "Downloader") && Is(parts[2], "newerThan"))
                {
                    var files = query["version"] != null
                        ? NewerThan(query["xdProduct"], int.Parse(query["version"]))
                        : ForPackCheckSum(query["xdProduct"], query["packCheckSum"]);
                    var list = files.Select(f => new
                    {
                        FileName = f.Name,
                        Url = $"{BaseUrl}/Downloader/file/{query["xdProduct"]}/{f.Version}/{f.Name}",
                        CheckSum = Md5(File.ReadAllBytes(f.FullPath))
                    });
                    Write(response, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(list)));
                }
                else if (parts.Length == 2 && Is(parts[0], "api") && Is(parts[1], "Products"))
                {
                    var ids = Directory.GetDirectories(_root).Select(Path.GetFileName)
                        .Where(n => int.TryParse(n, out _)).Select(n => new { Id = int.Parse(n) });
                    Write(response, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(ids)));
                }
                else if (parts.Length == 4 && Is(parts[0], "api") && Is(parts[1], "Products") && Is(parts[3], "Files"))
                {
                    var versions = Versions(parts[2]).ToList();
                    var files = versions.Count == 0 ? new List<ServedFile>() : FilesOf(parts[2], versions.Max()).ToList();
                    var list = files.Select(f => new { FileLocation = f.Name });
                    Write(response, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(list)));
                }
                else if (parts.Length > 5 && Is(parts[0], "api") && Is(parts[1], "Downloader") && Is(parts[2], "file"))
                {
                    var full = Path.GetFullPath(Path.Combine(_root, Uri.UnescapeDataString(string.Join("/", parts.Skip(3)))));
                    if (!full.StartsWith(_root + Path.DirectorySeparatorChar) || !File.Exists(full))
                    {
                        response.StatusCode = 404;
                    }
                    else
                    {
                        Write(response, "application/octet-stream", File.ReadAllBytes(full));
                    }
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            catch (Exception ex)
            {
                response.StatusCode = 400;
                Console.Error.WriteLine(ex.Message);
            }
            finally
            {
                response.Close();
            }
        }

        private static bool Is(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private static void Write(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        private IEnumerable<int> Versions(string app)
        {
            var folder = Path.Combine(_root, app ?? "");
            if (!Directory.Exists(folder)) return Enumerable.Empty<int>();
            return Directory.GetDirectories(folder)
                .Select(Path.GetFileName)
                .Where(n => int.TryParse(n, out _))
                .Select(int.Parse);
        }

        private IEnumerable<ServedFile> FilesOf(string app, int version)
        {
            var folder = Path.Combine(_root, app, version.ToString());
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(f => new ServedFile
            {
                Name = f.Substring(folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/'),
                Version = version,
                FullPath = f
            });
        }

        private List<ServedFile> NewerThan(string app, int version)
        {
            return Versions(app).Where(v => v > version).OrderByDescending(v => v)
                .SelectMany(v => FilesOf(app, v))
                .GroupBy(f => f.Name).Select(g => g.First())
                .OrderBy(f => f.Name, StringComparer.Ordinal).ToList();
        }

        private List<ServedFile> ForPackCheckSum(string app, string packCheckSum)
        {
            var versions = Versions(app).ToList();
            if (versions.Count == 0) return new List<ServedFile>();
            var files = FilesOf(app, versions.Max()).OrderBy(f => f.Name, StringComparer.Ordinal).ToList();
            var pack = new byte[] { 0 }.Concat(files.SelectMany(f => File.ReadAllBytes(f.FullPath))).ToArray();
            return Md5(pack) == packCheckSum ? new List<ServedFile>() : files;
        }

        private static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLower();
            }
        }

        private class ServedFile
        {
            public string Name;
            public int Version;
            public string FullPath;
        }
    }
}
