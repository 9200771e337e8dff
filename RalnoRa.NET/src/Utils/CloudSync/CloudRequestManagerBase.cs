using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RalnoRa.CloudSync;
using RalnoRa.Data;
using RalnoRa.Entities;

// The start opens the cloud connection (CloudWebSocketRequestManager.Connect).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RalnoRa.Start")]

namespace RalnoRa.Utils.CloudSync
{
    /// <summary>
    /// Base of the cloud request managers. The cloud server address is the application setting
    /// "CloudServerUri" when it is set; the account comes from the TaltaNex config. Login posts the
    /// account to the server and keeps the session cookie it returns in CookieContainer, which later
    /// requests and the WebSocket send back.
    /// </summary>
    internal abstract class CloudRequestManagerBase
    {
        const string _endPointLogin = "api/account/login";
        static readonly string _serverUri = ConfigurationManager.AppSettings["CloudServerUri"] ?? "https://cloud.example/";

        readonly SemaphoreSlim _loginLock = new SemaphoreSlim(1, 1);
        readonly TaltaNex _config = new TaltaNex();

        protected CloudRequestManagerBase()
        {
            CookieContainer = new CookieContainer();
            try
            {
                new ConfigProvider(Db.CurrentDatabase.Clone()).Get(_config);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            BaseAddress = new Uri(_serverUri);
        }

        protected CookieContainer CookieContainer { get; }

        protected Uri BaseAddress { get; }

        /// <summary>
        /// "ws" for a plain http server address, "wss" otherwise.
        /// </summary>
        protected string WebSocketScheme => BaseAddress.Scheme == Uri.UriSchemeHttp ? "ws" : "wss";

        protected UriBuilder CreateUriBuilder(string endPoint)
        {
            return new UriBuilder(new Uri(BaseAddress, endPoint));
        }

        /// <summary>
        /// True while a session cookie of the server is held; otherwise logs in with the account and
        /// password of the config. A refused login or an unreachable server gives false.
        /// </summary>
        protected async Task<bool> Login()
        {
            await _loginLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (CookieContainer.GetCookies(BaseAddress).Count > 0)
                {
                    return true;
                }

                if (string.IsNullOrEmpty(_config.Account))
                {
                    CloudSyncService.Instance.NotifyWarning("Cloud account not configured", CloudSyncServiceCategory.Login);
                    return false;
                }

                var body = JsonConvert.SerializeObject(new { account = _config.Account, password = _config.Pass });
                using (var handler = new HttpClientHandler { CookieContainer = CookieContainer, UseCookies = true })
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
                using (var content = new StringContent(body, Encoding.UTF8, "application/json"))
                {
                    var response = await client.PostAsync(new Uri(BaseAddress, _endPointLogin), content).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode && CookieContainer.GetCookies(BaseAddress).Count > 0)
                    {
                        CloudSyncService.Instance.NotifySynchronization("Logged in to the cloud.", CloudSyncServiceCategory.Login);
                        return true;
                    }
                    CloudSyncService.Instance.NotifyWarning($"Cloud login refused: {(int)response.StatusCode} {response.ReasonPhrase}", CloudSyncServiceCategory.Login);
                    return false;
                }
            }
            catch (Exception ex)
            {
                CloudSyncService.Instance.NotifyError("Cloud login failed", ex, CloudSyncServiceCategory.Login);
                return false;
            }
            finally
            {
                _loginLock.Release();
            }
        }
    }
}
