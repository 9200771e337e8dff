using System;
using System.IO;
using System.Security.Cryptography;
using RalnoRa.Data;
using RalnoRa.Utils;

namespace RalnoRa.Start
{
    /// <summary>
    /// Starts the program without its screens: reads the settings (xd.ini beside the program), opens
    /// the database and brings its structure up to date, loads the licence and the terminal, then
    /// runs typed commands, one a line from standard input, or the one command given as arguments.
    /// </summary>
    public static partial class Program
    {
        public static int Main(string[] args)
        {
            // Ends the process as closing the main window did: Mono keeps it alive while a
            // service's worker still waits (the cloud WebSocket's send loop).
            Environment.Exit(Run(args));
            return 0;
        }

        /// <summary>Boots and runs the commands; the exit code.</summary>
        public static int Run(string[] args)
        {
            try
            {
                Boot();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                Console.Error.WriteLine("Start failed: " + ex.GetType().Name + ": " + ex.Message);
                return 1;
            }

            if (args.Length > 0)
            {
                RunCommand(string.Join(" ", args));
                StopServices();
                return 0;
            }

            Console.WriteLine("Ready. Commands: status, sign-pdf, update, import, report, reports-for, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!RunCommand(line))
                    break;
            }
            StopServices();
            return 0;
        }

        /// <summary>
        /// The steps the main window took before it showed itself, in their order. The licence comes
        /// before the database, because the structure check reads the licensed program and country.
        /// </summary>
        private static void Boot()
        {
            IniFile.Load();
            Console.WriteLine("Settings: " + IniFile.FilePath);

            Db.IncrementedSplash += (sender, e) => { if (!string.IsNullOrEmpty(e.Message)) Console.WriteLine(e.Message); };

            XDLicence.Load();
            Console.WriteLine("Licence: " + LicenceState());

            Db.Configure();
            Db.Connect();
            Console.WriteLine("Database: " + IniFile.DbServer + ":" + IniFile.DbPort + " " + IniFile.DbName);

            InitializeDatabase();
            LoadTerminal();
            LoadLists();
            Register();
        }

        /// <summary>Runs one command; false when the command ends the program.</summary>
        private static bool RunCommand(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length == 0 ? "" : words[0].ToLowerInvariant();
            switch (command)
            {
                case "":
                    return true;
                case "quit":
                case "exit":
                    return false;
                case "status":
                    PrintStatus();
                    return true;
                case "sign-pdf":
                    SignPdf(words);
                    return true;
                case "update":
                    Update();
                    return true;
                case "report":
                    RunReport(words);
                    return true;
                case "reports-for":
                    ReportsFor(words);
                    return true;
                case "import":
                    Import(words);
                    return true;
                default:
                    Console.WriteLine("Unknown command: " + command + " (commands: status, sign-pdf, update, import, report, reports-for, quit)");
                    return true;
            }
        }

        /// <summary>sign-pdf PDF PFX PASSWORD: signs page 1 of the PDF in place, as the PDF export did when PDFSignatureConfig asked for it.</summary>
        private static void SignPdf(string[] words)
        {
            if (words.Length < 4)
            {
                Console.WriteLine("Usage: sign-pdf PDF PFX PASSWORD");
                return;
            }
            try
            {
                RalnoRa.PDFSigning.SignPDF.Sign(words[1], File.ReadAllBytes(words[2]), words[3]);
                Console.WriteLine("Signed: " + Path.GetFullPath(words[1]));
            }
            catch (CryptographicException ex)
            {
                Console.WriteLine("Signing failed: " + ex.Message);
            }
        }

        /// <summary>update: asks the update server for a newer version and, if there is one, starts the updater, which ends this program.</summary>
        private static void Update()
        {
            var manager = new RalnoRa.Business.XDUpdateManager();
            Console.WriteLine("Local version " + manager.GetFileVersion() + ", server version " + manager.GetServerVersion());
            if (manager.IsUpdateAvailable())
                manager.LaunchXDUpdate();
            else
                Console.WriteLine("No update available");
        }

        private static void PrintStatus()
        {
            PrintDatabaseStatus();
            Console.WriteLine("Licence: " + LicenceState());
        }

        private static string LicenceState()
        {
            if (XDLicence.GetObject() == null)
                return "none (" + Constant.LicFile + " not found or unreadable)";
            return (XDLicence.ValidLicense ? "valid" : "not valid") + ", number " + XDLicence.Number + ", program " + XDLicence.XDProgram;
        }
    }
}
