using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace XDUpdaterLibrary
{
    /// <summary>
    /// Asks the update server whether an app has a newer version than the local one and installs it: downloads
    /// every file newer than the local version, checks each against its MD5, stops the app (pre-update action),
    /// replaces the files under the current directory (the base path), writes the new version where the program
    /// reads it and starts the app again (post-update action).
    /// Settings (appSettings of the client's .config file): "UpdaterServerUrl" is the server's API address,
    /// "UpdaterServerUrl.{mirror}" the address of a mirror (the default server when it is not set), and
    /// "UpdaterVersionFile" the version file, relative to the updater's own folder.
    /// </summary>
    public class UpdaterClient
    {
        private const string DefaultServerUrl = "https://updater.example/api";
        private const string DefaultVersionFile = "Config/version";
        private static readonly HttpClient Client = new HttpClient();

        private int _app;
        private int _localVersion = int.MinValue;
        private int _serverVersion = int.MaxValue;
        private string _mirror;
        private IProgress<GeneralUpdate> _generalProgress;
        private IProgress<int> _currentProgress;
        private Action _preUpdateAction;
        private Action _postUpdateAction;

        public void SetupApp(int app)
        {
            _app = app;
        }

        /// <summary>int.MinValue for local and int.MaxValue for server stand for "not known".</summary>
        public void SetupVersions(int local, int server)
        {
            _localVersion = local;
            _serverVersion = server;
        }

        /// <summary>
        /// True when the server version is above the local one; a server version that was not given is asked
        /// from the server first.
        /// </summary>
        public bool HasUpdates()
        {
            if (_serverVersion == int.MaxValue)
            {
                _serverVersion = GetServerVersion().GetAwaiter().GetResult();
            }

            return _localVersion < _serverVersion;
        }

        /// <summary>Null keeps the default server; a name such as "BR" picks that mirror's address.</summary>
        public void SetupMirror(string mirror)
        {
            _mirror = mirror;
        }

        public void SetupProgressReporting(IProgress<GeneralUpdate> general, IProgress<int> current)
        {
            _generalProgress = general;
            _currentProgress = current;
        }

        public void SetupPreAndPostUpdateActions(Action pre, Action post)
        {
            _preUpdateAction = pre;
            _postUpdateAction = post;
        }

        public async Task Update()
        {
            var files = await GetNewerFiles();
            var staging = Path.Combine(Path.GetTempPath(), "XDUpdater-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(staging);
            try
            {
                var staged = new List<string>();
                for (var i = 0; i < files.Count; i++)
                {
                    _generalProgress?.Report(new GeneralUpdate { CurrentUpdateOperationStep = i + 1, CurrentUpdateOperation = files[i].FileName });
                    var stagedFile = Path.Combine(staging, i.ToString());
                    await Download(files[i].Url, stagedFile);
                    if (!string.IsNullOrEmpty(files[i].CheckSum) &&
                        !string.Equals(CreateMd5Hash(stagedFile), files[i].CheckSum, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException("Checksum mismatch for " + files[i].FileName);
                    }
                    staged.Add(stagedFile);
                }

                _preUpdateAction?.Invoke();

                for (var i = 0; i < files.Count; i++)
                {
                    var target = Path.GetFullPath(files[i].FileName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(staged[i], target, true);
                }

                var versionFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    ConfigurationManager.AppSettings["UpdaterVersionFile"] ?? DefaultVersionFile);
                Directory.CreateDirectory(Path.GetDirectoryName(versionFile));
                File.WriteAllText(versionFile, _serverVersion.ToString());

                _postUpdateAction?.Invoke();
            }
            finally
            {
                Directory.Delete(staging, true);
            }
        }

        private string ServerUrl()
        {
            var url = _mirror != null ? ConfigurationManager.AppSettings["UpdaterServerUrl." + _mirror] : null;
            return (url ?? ConfigurationManager.AppSettings["UpdaterServerUrl"] ?? DefaultServerUrl).TrimEnd('/');
        }

        private async Task<int> GetServerVersion()
        {
            var response = await Client.GetStringAsync($"{ServerUrl()}/version/current/{_app}");
            return int.Parse(response.Trim());
        }

        private async Task<List<DownloaderFile>> GetNewerFiles()
        {
            var response = await Client.GetStringAsync($"{ServerUrl()}/Downloader/newerThan?xdProduct={_app}&version={_localVersion}");
            return JsonConvert.DeserializeObject<List<DownloaderFile>>(response) ?? new List<DownloaderFile>();
        }

        /// <summary>Downloads to a file, reporting the percentage done whenever it changes.</summary>
        private async Task Download(string url, string path)
        {
            using (var response = await Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                var length = response.Content.Headers.ContentLength;
                using (var input = await response.Content.ReadAsStreamAsync())
                using (var output = File.Create(path))
                {
                    var buffer = new byte[81920];
                    long done = 0;
                    var lastPercent = 0;
                    int read;
                    while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await output.WriteAsync(buffer, 0, read);
                        done += read;
                        if (length > 0)
                        {
                            var percent = (int) (done * 100 / length.Value);
                            if (percent != lastPercent)
                            {
                                lastPercent = percent;
                                _currentProgress?.Report(percent);
                            }
                        }
                    }
                    if (lastPercent != 100)
                    {
                        _currentProgress?.Report(100);
                    }
                }
            }
        }

        private static string CreateMd5Hash(string path)
        {
            using (var md5Hash = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                var data = md5Hash.ComputeHash(stream);

                return BitConverter.ToString(data).Replace("-", "").ToLower();
            }
        }
    }
}
