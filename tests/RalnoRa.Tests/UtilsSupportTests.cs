/*
 * SupportUtilities is exercised against a local SupportServer inside a temporary folder tree.
 * InSupportFolder builds the tree and sets the process's current directory to its work folder. The
 * received folder is where the server stores uploaded files and mails. The calls go in the order
 * Export, Upload, SendEmail, and the last two take the zip name that Export returned. The second
 * test repeats Upload and SendEmail with credentials the server refuses and expects nothing
 * stored.
 */
using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using RalnoRa.Utils;
using Stubs.SupportServer;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Support bundle: SupportUtilities zips the database dump, the settings and the error logs, uploads the zip
    /// to the support FTP server and mails the ticket, here to the stand-in on the ports App.config names, which knows
    /// the code's own users and the passwords App.config sets. The widgets' fixture gives the current database.
    /// </summary>
    [Collection("Widgets")]
    public class UtilsSupportTests
    {
        private static SupportServer Server(string folder, string ftpPassword)
        {
            var server = new SupportServer(folder, 47440);
            server.AddAccount("suporte@files.example", ftpPassword);
            // With the password the first test passes, the mail account gets the one App.config
            // sets for it. Any other value is set on both accounts, so every login in the second
            // test is refused.
            server.AddAccount("ticket@mail.example", ftpPassword == "<FTP_PASSWORD>" ? "<SMTP_PASSWORD>" : ftpPassword);
            server.Start();
            return server;
        }

        /// <summary>Runs the export from a folder two levels under one holding cfg/ and errorlog/, as the program's bin did.</summary>
        private static void InSupportFolder(Action<string, string> test)
        {
            // A GUID-named root keeps each run separate and lets the whole tree be removed in one
            // Directory.Delete.
            string root = Path.Combine(Path.GetTempPath(), "support-" + Guid.NewGuid().ToString("N"));
            string work = Path.Combine(root, "bin", "app"), received = Path.Combine(root, "received");
            Directory.CreateDirectory(work);
            Directory.CreateDirectory(Path.Combine(root, "cfg"));
            Directory.CreateDirectory(Path.Combine(root, "errorlog"));
            // Each settings file gets known text. The first test expects exactly these three names
            // at the zip's root.
            foreach (string file in new[] { Constant.IniFile, Constant.LicFile, Constant.LangFile })
                File.WriteAllText(Path.Combine(root, "cfg", file), "contents of " + file);
            File.WriteAllText(Path.Combine(root, "errorlog", "today.log"), "the error seen");
            string previous = Environment.CurrentDirectory;
            // The current directory is process-wide. It is put back before root is deleted,
            // because Windows will not delete a directory that is a process's current directory.
            Environment.CurrentDirectory = work;
            try
            {
                test(work, received);
            }
            finally
            {
                Environment.CurrentDirectory = previous;
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void TheBundleOfDumpSettingsAndLogsArrivesOnTheFtpServerAndTheTicketIsMailed()
        {
            InSupportFolder((work, received) =>
            {
                using (Server(received, "<FTP_PASSWORD>"))
                {
                    var support = new SupportUtilities();
                    // The mail subject must read "Printerstops", so the CRLF in the description is
                    // removed, not replaced by a space.
                    support.FillParnerDetails(new SupportUtilities.PartnerDetails { ProblemDescription = "Printer\r\nstops", Phone = "210000000", Email = "partner@test.example" });
                    string zip = support.Export();
                    Assert.NotNull(zip);
                    Assert.True(support.Upload(zip));

                    using (var arrived = ZipFile.Read(Path.Combine(received, zip)))
                    {
                        // The three settings files sit at the zip root without cfg/, the log keeps
                        // its errorlog/ folder, and the dump is named after IniFile.DbName.
                        // Directories are filtered out and the remaining names must match exactly.
                        Assert.Equal(new[] { "errorlog/today.log", IniFile.DbName + ".sql", Constant.IniFile, Constant.LicFile, Constant.LangFile },
                            arrived.Entries.Where(e => !e.IsDirectory).Select(e => e.FileName).OrderBy(n => n, StringComparer.Ordinal).ToArray());
                        var dump = new MemoryStream();
                        arrived[IniFile.DbName + ".sql"].Extract(dump);
                        // Lowercasing lets the check pass whatever case the dump uses for the
                        // table name.
                        Assert.Contains("`documentsheaders`", System.Text.Encoding.UTF8.GetString(dump.ToArray()).ToLowerInvariant());
                    }
                    // the main dump is removed once zipped
                    Assert.False(File.Exists(Path.Combine(work, IniFile.DbName + ".sql")));

                    Assert.True(support.SendEmail(zip));
                    // The server saves the first mail as mail-1.eml. Splitting once at the first
                    // blank line separates the headers from the body.
                    string[] mail = File.ReadAllText(Path.Combine(received, "mail-1.eml")).Split(new[] { "\r\n\r\n" }, 2, StringSplitOptions.None);
                    Assert.Contains("] Printerstops\r\n", mail[0]);
                    Assert.Contains("To: suporte@mail.example, ticket@mail.example\r\n", mail[0]);
                    // The body is one base64 block of UTF-8 text. Convert.FromBase64String ignores
                    // line breaks inside it, and the decoded text uses bare LF line ends.
                    string body = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(mail[1]));
                    Assert.Contains("/suporte/report/" + zip + "\n", body);
                    Assert.Contains("\nTel. Revendedor: 210000000\n", body);
                }
            });
        }

        [Fact]
        public void WithOtherCredentialsNothingArrives()
        {
            InSupportFolder((work, received) =>
            {
                using (Server(received, "another password"))
                {
                    File.WriteAllText("bundle.zip", "zip");
                    var support = new SupportUtilities();
                    support.FillParnerDetails(new SupportUtilities.PartnerDetails { ProblemDescription = "x" });
                    // With refused logins, Upload and SendEmail return false rather than throwing,
                    // and no file or mail reaches received.
                    Assert.False(support.Upload("bundle.zip"));
                    Assert.False(support.SendEmail("bundle.zip"));
                    Assert.Empty(Directory.GetFiles(received));
                }
            });
        }
    }
}
