/*
 * Runs the updater client under mono in a temporary install folder, against local UpdateServer
 * instances, and checks its exit code, its output and the files it leaves. The constructor lays
 * out Base/bin/app with the client binaries, a data.txt holding "old" and a Config/version file
 * holding 7. Serve publishes a version folder on a free port, and Configure writes the client's
 * config file with the server address. Run then launches the client from the app folder with
 * /App=2 and /BasePath. The tests combine these to cover an update, no update, a mirror and a bad
 * argument.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Stubs.UpdateServer;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Runs XDUpdaterClient.exe under Mono the way XDUpdateManager.LaunchXDUpdate does, from a program folder
    /// two levels below the base path, against the update server stand-in.
    /// </summary>
    public class XDUpdaterClientTests : IDisposable
    {
        /// <summary>
        /// Unique for each test instance, so tests never share an install; Dispose deletes the
        /// whole tree.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "xdupd-" + Guid.NewGuid().ToString("N"));
        private string Base => Path.Combine(_dir, "install");
        /// <summary>
        /// The app folder sits two levels below Base, at bin/app, matching the bin/app path of the
        /// files the server publishes.
        /// </summary>
        private string AppDir => Path.Combine(Base, "bin", "app");
        private string VersionFile => Path.Combine(AppDir, "Config", "version");

        public XDUpdaterClientTests()
        {
            Directory.CreateDirectory(Path.Combine(AppDir, "Config"));
            var built = AppDomain.CurrentDomain.BaseDirectory;
            // Only these three files are copied from the test output, and the client runs from
            // AppDir with them.
            foreach (var f in new[] { "XDUpdaterClient.exe", "XDUpdaterLibrary.dll", "Newtonsoft.Json.dll" })
                File.Copy(Path.Combine(built, f), Path.Combine(AppDir, f));
            File.WriteAllText(Path.Combine(AppDir, "data.txt"), "old");
            // The installed version, which the tests pass as /LocalVersion=7 and which a
            // successful update rewrites.
            File.WriteAllText(VersionFile, "7");
        }

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>A stand-in serving app 2 at the given version, with bin/app/data.txt holding the text.</summary>
        private UpdateServer Serve(string name, int version, string data)
        {
            // Files are published under name/2/version/bin/app, so with version 8 the client finds
            // bin/app/data.txt relative to the install base.
            var folder = Path.Combine(_dir, name, "2", version.ToString(), "bin", "app");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "data.txt"), data);
            // Binding to port 0 lets the system pick a free port, which is read back and released
            // for the server to use.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new UpdateServer(Path.Combine(_dir, name), port);
            server.Start();
            return server;
        }

        private void Configure(string url, string brUrl = null)
        {
            // UpdaterServerUrl is always written; UpdaterServerUrl.BR is added only when a mirror
            // address is given, and /Mirror=BR selects it.
            File.WriteAllText(Path.Combine(AppDir, "XDUpdaterClient.exe.config"),
                "<configuration><appSettings><add key=\"UpdaterServerUrl\" value=\"" + url + "\" />" +
                (brUrl == null ? "" : "<add key=\"UpdaterServerUrl.BR\" value=\"" + brUrl + "\" />") +
                "</appSettings></configuration>");
        }

        private (int code, string output) Run(string args)
        {
            var psi = new ProcessStartInfo("mono", "XDUpdaterClient.exe /App=2 /BasePath=\"" + Base + "\" " + args)
            {
                WorkingDirectory = AppDir,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            using (var p = Process.Start(psi))
            {
                // Standard error is read asynchronously while standard output is read to the end,
                // so a full buffer on one stream cannot block the child while the other is being
                // drained.
                var err = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // Both streams are joined so the assertions can find text written to either one.
                return (p.ExitCode, output + err.Result);
            }
        }

        [Fact]
        public void Update_FromVersionN_InstallsNPlus1AndReportsSteps()
        {
            using (var server = Serve("srv", 8, "new"))
            {
                Configure(server.BaseUrl);
                var (code, output) = Run("/LocalVersion=7");
                Assert.Equal(0, code);
                Assert.Contains("Downloading bin/app/data.txt", output);
                Assert.Contains("Stopping RalnoRa", output);
                Assert.Contains("Restarting RalnoRa", output);
                Assert.Equal("new", File.ReadAllText(Path.Combine(AppDir, "data.txt")));
                Assert.Equal("8", File.ReadAllText(VersionFile));
            }
        }

        [Fact]
        public void Update_ServerAtLocalVersion_ChangesNothing()
        {
            // The server offers the same version as the local one, so nothing is downloaded and
            // the files stay as the constructor left them.
            using (var server = Serve("srv", 7, "new"))
            {
                Configure(server.BaseUrl);
                var (code, output) = Run("/LocalVersion=7");
                Assert.Equal(0, code);
                Assert.DoesNotContain("Downloading", output);
                Assert.Equal("old", File.ReadAllText(Path.Combine(AppDir, "data.txt")));
                Assert.Equal("7", File.ReadAllText(VersionFile));
            }
        }

        [Fact]
        public void Update_WithMirror_DownloadsFromMirrorAddress()
        {
            using (var main = Serve("main", 8, "from main"))
            using (var mirror = Serve("br", 8, "from mirror"))
            {
                // Both servers publish version 8 with different contents, so data.txt shows which
                // address was used.
                Configure(main.BaseUrl, mirror.BaseUrl);
                Assert.Equal(0, Run("/LocalVersion=7 /Mirror=BR").code);
                Assert.Equal("from mirror", File.ReadAllText(Path.Combine(AppDir, "data.txt")));
            }
        }

        [Fact]
        public void Update_ArgumentNotANumber_EndsBeforeAnythingChanges()
        {
            // The address only has to be well formed: the FormatException from parsing "seven"
            // ends the run before data.txt changes.
            Configure("http://127.0.0.1:9/api");
            var (code, output) = Run("/LocalVersion=seven");
            Assert.NotEqual(0, code);
            Assert.Contains("FormatException", output);
            Assert.Equal("old", File.ReadAllText(Path.Combine(AppDir, "data.txt")));
        }
    }
}
