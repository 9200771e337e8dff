/*
 * Publishes this host's Web API address to a device registry under the licensed XD service
 * credentials, then republishes it on a timer. Initialize loads the credentials and checks the
 * licence. It then registers the credentials or fetches their existing device entry, builds the
 * address string in ProcessDeviceId and sends it with UpdateHostDevice. The timer handler repeats
 * the build and send, then saves the UTC update time through ConfigProvider. All state is held in
 * static fields shared between Initialize and the handler, and only Initialize creates and starts
 * the timer.
 */
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using System;
using System.Timers;
using RalnoRa.Business;

namespace RalnoRa.HostUpdater
{
    public class HostUpdaterEngine
    {
        /// <summary>
        /// Ports published when custom host and ports are off; the HTTPS value also matches the
        /// fixed loopback fallback string below.
        /// </summary>
        private const int DEFAULT_HTTP = 9888;
        private const int DEFAULT_HTTPS = 9088;

        static Timer _timer = null;
        static MyXDServiceManager myXDManager = null;
        static MyXDMobileId deviceConfig;
        static MyXDCredentials credential;
        static ConfigProvider configProvider = new ConfigProvider();
        static WebAPISettings webApiSettings = new WebAPISettings();
        /// <summary>
        /// Assigned only from the custom settings branch of ProcessDeviceId and read only there.
        /// </summary>
        static int HttpPort = DEFAULT_HTTP;
        static int HttpsPort = DEFAULT_HTTPS;
        static string Hostname = null;
        public static void Initialize()
        {
            myXDManager = MyXDServiceManager.CreateNew();
            
            try
            {
                var creProvider = new MyXDCredentialsProvider();
                // A null result skips registration entirely but still leaves the timer running.
                credential = creProvider.GetOfType(SmartConnectionType.XDService);
                if (credential != null)
                {
                    // Without a valid licence, or for any account other than the licence number,
                    // initialization ends here, before the timer is created, so no periodic update ever runs.
                    if (!XDLicence.ValidLicense || credential.Username != XDLicence.Number)
                        return;
                    var login = new MyXDLogin();
                    login.User = credential.Username;
                    login.Pass = credential.Password;
                    login.AppType = (int)credential.Type;

                    // A new device entry is built before the registry calls, so the timer still has
                    // one to publish when a call throws. With no active match, the credentials are
                    // registered.
                    deviceConfig = new MyXDMobileId();
                    deviceConfig.Alias = "XD Web API for " + credential.Username;
                    deviceConfig.ApplicationId = "4"; //XD Web api
                    deviceConfig.ConfigurationId = credential.CredentialId;
                    deviceConfig.CredentialsId = credential.CredentialId;
                    if (myXDManager.MatchActiveCredentials(login) == null)
                    {
                        myXDManager.AddCredentials(credential);
                    }
                    else
                    {
                        // An existing registry entry is reused, but ProcessDeviceId rewrites its
                        // DeviceId anyway.
                        deviceConfig = myXDManager.GetMobileIdentificationFromCredentials(credential.CredentialId);
                        if (deviceConfig == null)
                        {
                            deviceConfig = new MyXDMobileId();
                            deviceConfig.Alias = "XD Web API for " + credential.Username;
                            deviceConfig.ApplicationId = "4"; //XD Web api
                            deviceConfig.ConfigurationId = credential.CredentialId;
                            deviceConfig.CredentialsId = credential.CredentialId;
                            deviceConfig.DeviceId = "";
                        }
                    }
                    //get settings
                    deviceConfig = ProcessDeviceId(deviceConfig);
                    // The flag passed here has just been refreshed, because ProcessDeviceId hands
                    // webApiSettings to configProvider.Get.
                    myXDManager.UpdateHostDevice(credential.CredentialId, deviceConfig, webApiSettings.UseCustomHostAndPorts);
                }
            }
            catch(Exception ex)
            {
                // Failures are only logged, so Initialize never throws to its caller after the
                // manager is created.
                Log.Write(ex);
            }
            // The timer is created even after an exception or with null credentials; with null
            // credentials the handler does nothing on each tick.
            _timer = new Timer();
            // System.Timers.Timer takes milliseconds and, with AutoReset left at its default,
            // fires repeatedly on thread-pool threads.
            _timer.Interval = webApiSettings.HostUpdateInterval;
            _timer.Elapsed += new ElapsedEventHandler(_timer_Elapsed);
            _timer.Start();
        }

        private static MyXDMobileId ProcessDeviceId(MyXDMobileId deviceConfig)
        {
            // DeviceId is cleared on each call, because the address parts are appended rather than
            // assigned.
            deviceConfig.DeviceId = "";
            configProvider.Get(webApiSettings);
            if (webApiSettings.UseCustomHostAndPorts)
            {
                HttpPort = webApiSettings.HttpPort;
                HttpsPort = webApiSettings.HttpsPort;
                Hostname = webApiSettings.Hostname;
                if (webApiSettings.AllowHttpAccess)
                    deviceConfig.DeviceId += string.Format("http://{0}:{1}", Hostname, HttpPort);
                deviceConfig.DeviceId += string.Format(";https://{0}:{1}", Hostname, HttpsPort);
            }
            else
            {
                var localIp = NetworkSyncUtils.GetRealLocalIPV4(true);

                // A loopback result means no usable local address was found, so a fixed wildcard
                // address is published in its place.
                if (localIp != "127.0.0.1")
                {
                    if (webApiSettings.AllowHttpAccess)
                        deviceConfig.DeviceId += string.Format("http://{0}:{1}", localIp, DEFAULT_HTTP);
                    deviceConfig.DeviceId += string.Format(";https://{0}:{1}", localIp, DEFAULT_HTTPS);
                }
                else
                {
                    deviceConfig.DeviceId = "0.0.0.0:9088";
                }
            }

            deviceConfig.DeviceId = deviceConfig.DeviceId.TrimStart(' ', ';');
            return deviceConfig;
        }

        static void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The handler relies on deviceConfig having been set by Initialize whenever credential
            // is non-null.
            if (credential != null)
            {
                deviceConfig = ProcessDeviceId(deviceConfig);
                myXDManager.UpdateHostDevice(credential.CredentialId, deviceConfig, webApiSettings.UseCustomHostAndPorts);
                webApiSettings.LastHostUpdateDate = DateTime.UtcNow; //keep UTC
                // Saving persists the settings loaded in ProcessDeviceId together with the new
                // timestamp.
                configProvider.Save(webApiSettings);
            }
        }
    }
}
