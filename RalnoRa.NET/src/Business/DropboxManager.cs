namespace RalnoRa.Business
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using RalnoRa.Data;
    using RalnoRa.Utils;

    /// <summary>
    /// Talks to the Dropbox HTTP API (v2) with the access token of DropboxBackupConfig: folders,
    /// upload, listing and download of the backup files.
    /// </summary>
    public class DropboxManager
    {
        /// <summary>
        /// The sign-in redirect address, served by DropboxLocalServer.
        /// </summary>
        public static readonly Uri RedirectUri = new Uri("http://127.0.0.1:52475/authorize");

        private readonly DropboxBackupConfig _config = new DropboxBackupConfig();

        /// <summary>
        /// Upload progress in percent.
        /// </summary>
        public event EventHandler<IncrementProgressArgs> CurrentProgress;

        /// <summary>
        /// Reads the stored settings, so a token saved since the last instance is used.
        /// </summary>
        public DropboxManager()
        {
            new ConfigProvider().Get(_config);
        }

        public bool IsConnectedToDropbox => !string.IsNullOrEmpty(_config.AccessToken);

        /// <summary>
        /// Without an access token no call can be made.
        /// </summary>
        public void InitializeClient()
        {
            if (!IsConnectedToDropbox)
            {
                throw new InvalidOperationException("Dropbox: no account is connected.");
            }
        }

        /// <summary>
        /// Creates the folder; a folder that is already there is not an error.
        /// </summary>
        public async Task CreateFolderAsync(string folderPath)
        {
            try
            {
                await RpcAsync("files/create_folder_v2", new JObject { ["path"] = folderPath, ["autorename"] = false });
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response && response.StatusCode == (HttpStatusCode)409)
            {
                // 409 path/conflict: the folder exists.
            }
        }

        /// <summary>
        /// Uploads the stream as folderPath/fileName, replacing a file of that name.
        /// </summary>
        public async Task<bool> UploadFileAsync(string folderPath, string fileName, Stream content)
        {
            var request = CreateRequest(_config.ContentUrl, "files/upload");
            request.ContentType = "application/octet-stream";
            request.Headers["Dropbox-API-Arg"] = ToHeaderJson(new JObject { ["path"] = Combine(folderPath, fileName), ["mode"] = "overwrite" });
            request.AllowWriteStreamBuffering = false;
            if (content.CanSeek)
            {
                request.ContentLength = content.Length - content.Position;
            }
            else
            {
                request.SendChunked = true;
            }

            using (var requestStream = await request.GetRequestStreamAsync())
            {
                var buffer = new byte[81920];
                long sent = 0;
                long lastProgress = -1;
                int read;
                while ((read = await content.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await requestStream.WriteAsync(buffer, 0, read);
                    sent += read;
                    if (content.CanSeek && content.Length > 0)
                    {
                        long progress = sent * 100 / content.Length;
                        if (progress != lastProgress)
                        {
                            lastProgress = progress;
                            CurrentProgress?.Invoke(this, new IncrementProgressArgs { Progress = progress });
                        }
                    }
                }
            }

            using (var response = (HttpWebResponse)await request.GetResponseAsync())
            {
                return response.StatusCode == HttpStatusCode.OK;
            }
        }

        /// <summary>
        /// Names of the files in the folder (sub-folders are left out).
        /// </summary>
        public async Task<List<string>> ListFilesAsync(string folderPath)
        {
            var files = new List<string>();
            var result = await RpcAsync("files/list_folder", new JObject { ["path"] = folderPath });
            while (true)
            {
                foreach (var entry in result["entries"] ?? new JArray())
                {
                    if (entry.Value<string>(".tag") == "file")
                    {
                        files.Add(entry.Value<string>("name"));
                    }
                }

                if (!(result.Value<bool?>("has_more") ?? false))
                {
                    break;
                }

                result = await RpcAsync("files/list_folder/continue", new JObject { ["cursor"] = result.Value<string>("cursor") });
            }

            return files;
        }

        /// <summary>
        /// Downloads folderPath/fileName whole into memory; the stream returned is seekable.
        /// </summary>
        public async Task<Stream> GetFileStreamAsync(string folderPath, string fileName)
        {
            var request = CreateRequest(_config.ContentUrl, "files/download");
            request.Headers["Dropbox-API-Arg"] = ToHeaderJson(new JObject { ["path"] = Combine(folderPath, fileName) });
            request.ContentLength = 0;

            var memory = new MemoryStream();
            using (var response = await request.GetResponseAsync())
            using (var responseStream = response.GetResponseStream())
            {
                await responseStream.CopyToAsync(memory);
            }

            memory.Position = 0;
            return memory;
        }

        private async Task<JObject> RpcAsync(string endpoint, JObject arguments)
        {
            var request = CreateRequest(_config.ApiUrl, endpoint);
            request.ContentType = "application/json";
            byte[] body = Encoding.UTF8.GetBytes(arguments.ToString(Formatting.None));
            request.ContentLength = body.Length;
            using (var requestStream = await request.GetRequestStreamAsync())
            {
                await requestStream.WriteAsync(body, 0, body.Length);
            }

            using (var response = await request.GetResponseAsync())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                string text = await reader.ReadToEndAsync();
                return string.IsNullOrWhiteSpace(text) || text.Trim() == "null" ? new JObject() : JObject.Parse(text);
            }
        }

        private HttpWebRequest CreateRequest(string baseUrl, string endpoint)
        {
            if (!baseUrl.EndsWith("/"))
            {
                baseUrl += "/";
            }

            var request = (HttpWebRequest)WebRequest.Create(baseUrl + endpoint);
            request.Method = "POST";
            request.Headers[HttpRequestHeader.Authorization] = "Bearer " + _config.AccessToken;
            return request;
        }

        /// <summary>
        /// The Dropbox-API-Arg header must be ASCII: other characters go as \uXXXX escapes.
        /// </summary>
        private static string ToHeaderJson(JObject arguments)
        {
            var json = arguments.ToString(Formatting.None);
            var builder = new StringBuilder(json.Length);
            foreach (char c in json)
            {
                if (c > 126)
                {
                    builder.AppendFormat("\\u{0:x4}", (int)c);
                }
                else
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }

        private static string Combine(string folderPath, string fileName)
        {
            return folderPath.TrimEnd('/') + "/" + fileName;
        }
    }
}
