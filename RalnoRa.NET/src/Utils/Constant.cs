using System;
using System.IO;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Paths, file names and fixed values shared by the whole program. Every folder path ends with a
    /// directory separator, because callers append file names to it directly.
    /// </summary>
    public static partial class Constant
    {
        public static string ApplicationName = "RalnoRa";
        public static string ApplicationVersion = typeof(Constant).Assembly.GetName().Version.ToString();

        /// <summary>Folder of the running program; every other folder lies under it.</summary>
        public static string PathBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        public static string PathConfig = PathBase + "Config" + Path.DirectorySeparatorChar;
        public static string PathLog = PathBase + "Log" + Path.DirectorySeparatorChar;
        public static string PathXml = PathBase + "Xml" + Path.DirectorySeparatorChar;
        public static string PathImage = PathBase + "Images" + Path.DirectorySeparatorChar;
        public static string PathDatabase = PathBase + "Database" + Path.DirectorySeparatorChar;
        public static string PathServerDatabase = PathBase + "Server" + Path.DirectorySeparatorChar;
        public static string PathDocLayout = PathBase + "Layouts" + Path.DirectorySeparatorChar;
        public static string PathLicense = PathBase;
        public static string PathDemos = PathBase + "Demos" + Path.DirectorySeparatorChar;

        /// <summary>Settings file, read by IniFile.Load from PathBase unless it is a full path.</summary>
        public static string IniFile = "xd.ini";
        /// <summary>Licence file, under PathLicense unless it is a full path.</summary>
        public static string LicFile = "xd.lic";
        /// <summary>Old multi-language phrase file, under PathConfig.</summary>
        public static string LangFile = "xd.lng";
        public static string LogFile = "xd.log";

        /// <summary>
        /// Server-level MySQL connection string. It names no database: the data layer selects the
        /// database itself, so the same string can create a database that does not exist yet.
        /// </summary>
        public static string MySQLConnectionString = "Server=<<SERVER>>;Port=<<PORT>>;User ID=<<USERNAME>>;Password=<<PASSWORD>>;CharSet=utf8;Convert Zero Datetime=True;Allow User Variables=True;<<DBPOOL>><<EXTRAOPTIONS>>";

        /// <summary>Certificate number of the program with the tax authority; not in the code, 0 here.</summary>
        public static int SoftwareCertificateNumber = 0;

        /// <summary>
        /// The maker's public key for licence verification is not in the code. This placeholder is
        /// not a key: everything decrypted or verified with it fails, so every licence is invalid.
        /// </summary>
        public static readonly string MyXDPublicKey = "";

        /// <summary>Documents created from this date on carry the ATCUD code.</summary>
        public static DateTime ATCUD_DATE = new DateTime(2023, 1, 1);
        /// <summary>Active protection ending before this date gives no ATCUD under the 2018 software-house model.</summary>
        public static DateTime ATCUD_AP_DATE = new DateTime(2023, 1, 1);
    }
}
