// Stand-in for the Dropbox HTTP API v2 (https://api.dropboxapi.com/2/ and https://content.dropboxapi.com/2/ in the code)
// that RalnoRa.NET's Business/DropboxManager.cs calls at the addresses of DropboxBackupConfig (ApiUrl, ContentUrl): point both
// at http://127.0.0.1:<port>/2/. It listens on 127.0.0.1 only, keeps the account's files under the folder it is given
// (a Dropbox path "/Backup/a.zip" is FOLDER/Backup/a.zip) and answers only "Authorization: Bearer <its access token>"
// (else 401 invalid_access_token). Every call is a POST; errors are 409 {error_summary, error} as Dropbox sends them.
//   /2/files/create_folder_v2  JSON {path}                     -> {metadata}; 409 path/conflict/... if it is there
//   /2/files/upload            Dropbox-API-Arg {path, mode}, the file's bytes as body -> the file's metadata (parent
//                              folders made); mode "add" (the default) gives 409 path/conflict/file if it is there
//   /2/files/list_folder       JSON {path} ("" is the root)    -> {entries [{.tag file|folder, name, ...}], cursor,
//                              has_more false}; 409 path/not_found
//   /2/files/download          Dropbox-API-Arg {path}          -> the file's bytes, its metadata in Dropbox-API-Result;
//                              409 path/not_found
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.DropboxService
{
    public class DropboxService : HttpStandIn
    {
        private readonly string _root;
        private readonly string _accessToken;
        private readonly object _lock = new object();

        public DropboxService(string folder, string accessToken, int port) : base(port)
        {
            _root = Path.GetFullPath(folder);
            _accessToken = accessToken;
            BaseUrl = $"http://127.0.0.1:{port}/2/";
            Directory.CreateDirectory(_root);
        }

        /// <summary>The address for both ApiUrl and ContentUrl.</summary>
        public string BaseUrl { get; }

        protected override void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                if (request.Headers["Authorization"] != "Bearer " + _accessToken)
                {
                    Reply(response, 401, Error("invalid_access_token/", new JObject { [".tag"] = "invalid_access_token" }));
                    return;
                }

                byte[] body;
                using (var memory = new MemoryStream())
                {
                    request.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }

                string endpoint = request.Url.AbsolutePath;
                string arg = endpoint == "/2/files/upload" || endpoint == "/2/files/download"
                    ? request.Headers["Dropbox-API-Arg"] : Encoding.UTF8.GetString(body);
                string path = JObject.Parse(string.IsNullOrEmpty(arg) ? "{}" : arg).Value<string>("path");
                string local = ToLocal(path);
                if (request.HttpMethod != "POST" || local == null)
                {
                    Reply(response, 400, Error("bad_request/", new JObject { [".tag"] = "malformed_path" }));
                    return;
                }

                lock (_lock)
                {
                    switch (endpoint)
                    {
                        case "/2/files/create_folder_v2":
                            if (Directory.Exists(local) || File.Exists(local))
                            {
                                Reply(response, 409, PathError("conflict", Directory.Exists(local) ? "folder" : "file"));
                                return;
                            }
                            Directory.CreateDirectory(local);
                            Reply(response, 200, new JObject { ["metadata"] = Metadata(path, local) });
                            return;
                        case "/2/files/upload":
                            bool overwrite = JObject.Parse(arg).Value<string>("mode") == "overwrite";
                            if (Directory.Exists(local) || (File.Exists(local) && !overwrite))
                            {
                                Reply(response, 409, PathError("conflict", Directory.Exists(local) ? "folder" : "file"));
                                return;
                            }
                            Directory.CreateDirectory(Path.GetDirectoryName(local));
                            File.WriteAllBytes(local, body);
                            Reply(response, 200, Metadata(path, local));
                            return;
                        case "/2/files/list_folder":
                            if (!Directory.Exists(local))
                            {
                                Reply(response, 409, PathError("not_found", null));
                                return;
                            }
                            var entries = Directory.GetFileSystemEntries(local).OrderBy(e => e, StringComparer.Ordinal)
                                .Select(e => Metadata(path.TrimEnd('/') + "/" + Path.GetFileName(e), e));
                            Reply(response, 200, new JObject
                            {
                                ["entries"] = new JArray(entries), ["cursor"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(path)), ["has_more"] = false
                            });
                            return;
                        case "/2/files/download":
                            if (!File.Exists(local))
                            {
                                Reply(response, 409, PathError("not_found", null));
                                return;
                            }
                            byte[] content = File.ReadAllBytes(local);
                            // a header is ASCII: other characters go as \uXXXX escapes, as in Dropbox-API-Arg
                            response.Headers["Dropbox-API-Result"] = JsonConvert.SerializeObject(Metadata(path, local),
                                new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
                            response.ContentType = "application/octet-stream";
                            response.ContentLength64 = content.Length;
                            response.OutputStream.Write(content, 0, content.Length);
                            response.Close();
                            return;
                    }
                }
                Reply(response, 404, Error("unknown_endpoint/", new JObject { [".tag"] = "unknown_endpoint" }));
            }
            catch (Exception)
            {
                response.StatusCode = 500;
                response.Close();
            }
        }

        /// <summary>
        /// The local file of a Dropbox path ("" or "/..." without "." or ".." parts), or null for a path that is none.
        /// </summary>
        private string ToLocal(string path)
        {
            if (path == null || (path != "" && !path.StartsWith("/")))
                return null;
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Any(p => p == "." || p == ".." || p.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0))
                return null;
            return parts.Length == 0 ? _root : Path.Combine(_root, Path.Combine(parts));
        }

        private static JObject Metadata(string path, string local)
        {
            var metadata = new JObject
            {
                [".tag"] = Directory.Exists(local) ? "folder" : "file",
                ["name"] = Path.GetFileName(local),
                ["path_lower"] = path.ToLowerInvariant(),
                ["path_display"] = path,
                ["id"] = "id:" + Convert.ToBase64String(Encoding.UTF8.GetBytes(path.ToLowerInvariant()))
            };
            if (File.Exists(local))
            {
                var info = new FileInfo(local);
                metadata["size"] = info.Length;
                metadata["server_modified"] = info.LastWriteTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssZ");
            }
            return metadata;
        }

        private static JObject PathError(string tag, string conflict)
        {
            var inner = new JObject { [".tag"] = tag };
            if (conflict != null)
                inner[tag] = new JObject { [".tag"] = conflict };
            return Error("path/" + tag + "/" + (conflict != null ? conflict + "/" : ""), new JObject { [".tag"] = "path", ["path"] = inner });
        }

        private static JObject Error(string summary, JObject error) => new JObject { ["error_summary"] = summary, ["error"] = error };

        private static void Reply(HttpListenerResponse response, int status, JObject body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
