using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Settings of this installation, read from the settings file Constant.IniFile ("xd.ini").
    /// The file holds one "Key=Value" per line; "[Section]" lines and lines starting with ';' or '#'
    /// are ignored, and key names are not case-sensitive. A key missing from the file keeps its
    /// default. Save writes every known key back, keeping the keys it does not know.
    /// </summary>
    public static partial class IniFile
    {
        public enum DatabaseType
        {
            MySQL = 1,
            MySql = 1,
            SQLite = 2,
            Sqlite = 2
        }

        // keys read but not known here, kept so that Save does not lose them
        private static Dictionary<string, string> _unknownKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        #region Database
        /// <summary>1 = MySQL/MariaDB, 2 = SQLite (see DatabaseType).</summary>
        public static int DbType = 1;
        public static string DbServer = "127.0.0.1";
        public static int DbPort = 3306;
        public static string DbUser = "root";
        public static string DbPassword = "";
        /// <summary>Database name; for SQLite the file name under Constant.PathDatabase, or a path.</summary>
        public static string DbName = "xd";
        /// <summary>Appended to the MySQL connection string ("Key=Value;" pairs).</summary>
        public static string DbExtraOptions = "";
        /// <summary>Pooling part of the MySQL connection string, e.g. "Pooling=true;Max Pool Size=50;".</summary>
        public static string DbPool = "";
        public static string DbDriver = "";
        /// <summary>Seconds; 0 means no limit.</summary>
        public static int DbCommandTimeout = 600;
        /// <summary>Seconds a pooled connection may live; 0 means no limit.</summary>
        public static int DbConnectionLifetime = 0;
        /// <summary>"ON" forces the structure check and the base data at the next start.</summary>
        public static string CheckDatabase = "OFF";
        /// <summary>"ON" forces the structure check at the next start.</summary>
        public static string VerifyDatabase = "OFF";
        /// <summary>"ON" loads Constant.PathConfig/preconfig.xml at the next start.</summary>
        public static string UsePreconfig = "OFF";
        public static bool IgnoreMySQLVersionCheck = false;
        public static bool MySQLRebuildIndex = false;
        public static bool BackupWithMySQLDump = false;
        public static string MySQLDumpPath = "mysqldump";
        /// <summary>Business model (RalnoRa.Utils.BusinessModel) of the base data put in a new database; 1 = PT_AT.</summary>
        public static int DemoBusinessModel = 1;
        public static bool OfflineSystemActive = false;
        public static int OfflineDbPort = 3306;
        public static string OfflineDbUser = "root";
        public static string OfflineDbPassword = "";
        #endregion

        #region Installation
        /// <summary>Number of this terminal (Terminals table).</summary>
        public static int Terminal = 1;
        /// <summary>Id of the XConfig row of this installation.</summary>
        public static int ConfigID = 1;
        public static string Lang = "PT";
        public static bool NetworkDebug = false;
        public static string DokDebug = "OFF";
        /// <summary>Minutes.</summary>
        public static int CloudSyncInterval = 5;
        /// <summary>Minutes.</summary>
        public static int CloudAccSyncInterval = 5;
        /// <summary>Minutes.</summary>
        public static int QeroContingencyInterval = 5;
        public static int QeroContingencyBatch = 50;
        #endregion

        #region Checkout scale
        public static int ScaleBaudrate = 9600;
        public static int ScaleParity = 0;
        public static int ScaleDatabits = 8;
        public static int ScaleStopbits = 1;
        public static int ScaleReadTimeout = 500;
        public static int ScaleWriteTimeout = 500;
        public static int ScaleReadLen = 6;
        public static int ScaleDecimalPosition = 3;
        public static bool ScaleReverse = false;
        /// <summary>Space-separated decimal character codes sent to ask for the weight.</summary>
        public static string ScaleCommand = "5";
        #endregion

        #region Barcodes with weight or price
        public static int WBarcodeChars = 7;
        public static int WeightChars = 5;
        public static int WDecimalPosition = 3;
        public static int VBarcodeChars = 7;
        public static int ValueChars = 5;
        public static int VDecimalPosition = 2;
        public static int TVBarcodeChars = 7;
        public static int TValueChars = 5;
        public static int TVDecimalPosition = 2;
        #endregion

        /// <summary>Full path of the settings file.</summary>
        public static string FilePath
        {
            get
            {
                return Path.IsPathRooted(Constant.IniFile) ? Constant.IniFile : Path.Combine(Constant.PathBase, Constant.IniFile);
            }
        }

        /// <summary>
        /// Reads the settings file. A missing file leaves every default in place; a value that does not
        /// fit its key's type is logged and ignored.
        /// </summary>
        public static void Load()
        {
            _unknownKeys.Clear();
            if (!File.Exists(FilePath))
            {
                Log.Write("Settings file not found: " + FilePath);
                return;
            }
            foreach (string rawLine in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#") || line.StartsWith("["))
                    continue;
                int eq = line.IndexOf('=');
                if (eq <= 0)
                    continue;
                string key = line.Substring(0, eq).Trim();
                string value = line.Substring(eq + 1).Trim();
                var field = typeof(IniFile).GetField(key, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase);
                if (field == null || field.IsLiteral || field.IsInitOnly)
                {
                    _unknownKeys[key] = value;
                    continue;
                }
                try
                {
                    if (field.FieldType == typeof(string))
                        field.SetValue(null, value);
                    else if (field.FieldType == typeof(int))
                        field.SetValue(null, int.Parse(value, CultureInfo.InvariantCulture));
                    else if (field.FieldType == typeof(bool))
                        field.SetValue(null, ParseBool(value));
                }
                catch (Exception ex)
                {
                    Log.Write("Settings file: bad value for " + key + ": " + value);
                    Log.Write(ex);
                }
            }
        }

        /// <summary>"1", "ON", "TRUE", "YES" (any case) are true; anything else is false.</summary>
        private static bool ParseBool(string value)
        {
            switch (value.Trim().ToUpperInvariant())
            {
                case "1":
                case "ON":
                case "TRUE":
                case "YES":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Writes every setting to the settings file, then the keys it read but does not know.
        /// </summary>
        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var field in typeof(IniFile).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                if (field.IsLiteral || field.IsInitOnly)
                    continue;
                object value = field.GetValue(null);
                if (field.FieldType == typeof(bool))
                    value = (bool)value ? "ON" : "OFF";
                else if (field.FieldType != typeof(string) && field.FieldType != typeof(int))
                    continue;
                sb.Append(field.Name).Append('=').Append(Convert.ToString(value, CultureInfo.InvariantCulture)).Append(Environment.NewLine);
            }
            foreach (var entry in _unknownKeys)
                sb.Append(entry.Key).Append('=').Append(entry.Value).Append(Environment.NewLine);
            try
            {
                File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }
    }
}
