/*
 * Checks for and starts application updates. The local version number comes from a "version" file
 * in the config folder, and the server's current version for AppId comes from the update API. An
 * update exists when the server's number is higher. LaunchXDUpdate starts the updater client, run
 * through mono outside Windows, with the local version, base path and any non-default ini or
 * licence file name, then kills the current process. Failures while reading, writing or fetching
 * are logged and become 0 or no action.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using RalnoRa.Enumerations;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public class XDUpdateManager
    {
        /// <summary>
        /// A public, mutable static field. Both the version URL and the updater's /App argument
        /// read it.
        /// </summary>
        public static int AppId = 2;
        // The update server's API address comes from the application setting "UpdaterServerUrl" when it is set.
        private static readonly string VERSION_URL = (ConfigurationManager.AppSettings["UpdaterServerUrl"] ?? "https://updater.example/api") + "/version/current/{0}";

        /// <summary>
        /// Returns 0 when the file is missing, unreadable or not numeric. If the whole text fails
        /// to parse, the first character is dropped and the parse retried, so "b57" gives 57. An
        /// empty file makes Substring throw, which is caught, so the result is 0.
        /// </summary>
        public int GetFileVersion()
        {
            try
            {
                var pathVersion = Path.Combine(Constant.PathConfig, "version");
                if (File.Exists(pathVersion))
                {
                    var version = File.ReadAllText(pathVersion);
                    if (int.TryParse(version, out var intVersion))
                    {
                        return intVersion;
                    }
                    version = version.Substring(1, version.Length - 1);
                    if (int.TryParse(version, out var intVersionWithoutB))
                    {
                        return intVersionWithoutB;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return 0;
        }

        /// <summary>
        /// Writes only when the version file already exists, so nothing is ever created here.
        /// </summary>
        public void SetFileVersion(int version)
        {
            try
            {
                var pathVersion = Path.Combine(Constant.PathConfig, "version");
                if (File.Exists(pathVersion))
                {
                    File.WriteAllText(pathVersion, version.ToString());
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// A server failure returns 0, so an unreachable server never reports an update. A missing
        /// local file also gives 0, so any positive server version counts as newer.
        /// </summary>
        public bool IsUpdateAvailable()
        {
            var serverVersion = GetServerVersion();
            var fileVersion = GetFileVersion();
            if (serverVersion > fileVersion)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates an HttpClient for each call and blocks on .Result. Request failures, including
        /// non-success statuses that GetStringAsync throws on, are logged and give 0. A non-numeric
        /// body also gives 0, because TryParse sets the value to zero on failure.
        /// </summary>
        public int GetServerVersion()
        {
            var httpClient = new HttpClient();
            var serverVersion = 0;
            try
            {
                var response = httpClient.GetStringAsync(string.Format(VERSION_URL, AppId)).Result;
                int.TryParse(response, out serverVersion);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            return serverVersion;
        }

        public void LaunchXDUpdate()
        {
            try
            {
                // A relative path, so the updater is looked for in the current working directory.
                // Without it, the method does nothing and the app keeps running.
                if (File.Exists("XDUpdaterClient.exe"))
                {
                    var fileVersion = GetFileVersion();
                    // The base path is the directory two levels above the working directory.
                    var basePath = Path.GetFullPath(Path.Combine("..", ".."));
                    // Only Brazilian licences add the mirror argument.
                    var mirrorArg = XDLicence.ClientCountryCode == (int) XDGlobalCode.Brasil ? " /Mirror=BR" : "";
                    if (Platform.IsWindows)
                    {
                        var processInfo = new ProcessStartInfo();
                        processInfo.FileName = "XDUpdaterClient.exe";
                        processInfo.Arguments = $"/App={XDUpdateManager.AppId} /LocalVersion={fileVersion} /BasePath=\"{basePath}\"";
                        processInfo.Arguments += mirrorArg;
                        // The ini and licence file names are passed only when they differ from the
                        // default names xd.ini and xd.lic.
                        if (Constant.IniFile != "xd.ini")
                        {
                            processInfo.Arguments += " /IniFile=" + Constant.IniFile;
                        }
                        if (Constant.LicFile != "xd.lic")
                        {
                            processInfo.Arguments += " /LicFile=" + Constant.LicFile;
                        }
                        processInfo.UseShellExecute = true;
                        processInfo.CreateNoWindow = true;
                        processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        Process.Start(processInfo);
                    }
                    else
                    {
                        // Outside Windows, mono is the process started, with the updater
                        // executable as its first argument. The rest of the arguments match the
                        // Windows branch.
                        var processInfo = new ProcessStartInfo();
                        processInfo.FileName = "mono";
                        processInfo.Arguments = $" XDUpdaterClient.exe /App={XDUpdateManager.AppId} /LocalVersion={fileVersion} /BasePath=\"{basePath}\"";
                        processInfo.Arguments += mirrorArg;
                        if (Constant.IniFile != "xd.ini")
                        {
                            processInfo.Arguments += " /IniFile=" + Constant.IniFile;
                        }
                        if (Constant.LicFile != "xd.lic")
                        {
                            processInfo.Arguments += " /LicFile=" + Constant.LicFile;
                        }
                        processInfo.UseShellExecute = true;
                        processInfo.CreateNoWindow = true;
                        processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        Process.Start(processInfo);
                    }

                    // Ends this process right after the updater starts. Any exception in this
                    // method is swallowed, so on failure the application keeps running.
                    Process.GetCurrentProcess().Kill();
                }
            }
            catch
            {
                // ignored
            }
        }
    }
}
