/*
 * Backs up the configured database, either a SQLite file or a MySQL dump, together with the
 * settings folder into a single zip file, and restores such an archive by extracting it and
 * reimporting the data. StartBackup and StartRestore run the foreground methods on a
 * BackgroundWorker and report outcomes through the completion events; progress is forwarded from
 * the zip and MySQL libraries through the On* helpers. CreateDump is serialized by the static
 * BackupInProgress flag, and IsFileReady is polled until the dump or import file can be opened
 * exclusively. Both directions update GlobalVars.GlobalBackupSchedule and write it as
 * BackupSettings.json. Archive entries are placed on disk only through ResolveEntryPath, which
 * rejects any path that resolves outside its target folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using RalnoRa.Data;
using MySqlConnector;
using RalnoRa.Entities;
using Ionic.Zip;
using Newtonsoft.Json;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Each public operation exists in two forms: a foreground form that blocks and returns a
    /// result, and a background form that reports only through events. Events fire on whichever
    /// thread runs the work, so for the background forms they fire on the worker thread.
    /// </summary>
    public class BackupUtilCLR
    {
        #region EventHandlers
        /// <summary>
        /// Progress carries an absolute position, such as bytes written, rows exported or percent
        /// imported, not a step to add. Each report is paired with a MaxProgress report taken from
        /// the same callback.
        /// </summary>
        public event EventHandler<IncrementProgressArgs> CurrentProgress;
        public event EventHandler<SetMaxProgressArgs> MaxProgress;
        public event EventHandler<ReturnCodeArgs> BackupCompleted;
        public event EventHandler<ReturnCodeArgs> RestoreCompleted;
        public event EventHandler<CurrentActionArgs> BackupActionChanged;

        #endregion

        #region Event Methods
        /// <summary>
        /// Each On* helper checks for subscribers before invoking, so raising an event with no
        /// handlers attached does nothing.
        /// </summary>
        void OnSetMaxProgress(object sender, SetMaxProgressArgs args)
        {
            if (MaxProgress != null)
                MaxProgress(sender, args);
        }
        void OnSetCurrentProgress(object sender, IncrementProgressArgs args)
        {
            if (CurrentProgress != null)
                CurrentProgress(sender, args);
        }
        void OnSetBackupCompleted(object sender, ReturnCodeArgs args)
        {
            if (BackupCompleted != null)
                BackupCompleted(sender, args);
        }
        void OnSetRestoreCompleted(object sender, ReturnCodeArgs args)
        {
            if (RestoreCompleted != null)
                RestoreCompleted(sender, args);
        }
        void OnSetCurrentAction(object sender, CurrentActionArgs args)
        {
            if (BackupActionChanged != null)
                BackupActionChanged(sender, args);
        }

        #endregion

        // Local path to db files
        string dbPath = Constant.PathServerDatabase; 
        // Local path to settings files
        string dbconfPath = Path.GetFullPath(Constant.PathXml);

        public BackupUtilCLR()
        {
        }

        /// <summary>
        /// Start db backup
        /// </summary>
        /// <param name="path">Folder where to create it</param>
        public string StartBackupInForeground(string path)
        {
            // This placeholder name is only replaced on the MySQL path. The later delete is
            // guarded by the database type, so on SQLite this name is never touched.
            string sqlName = "filler.sql";
            string zipFileName;

            // A missing target folder is replaced by a "backups" folder two levels above the
            // current directory, which is created if needed. The zip therefore may not end up in
            // the folder the caller asked for; the returned name shows where it went.
            if (!Directory.Exists(path))
            {
                string fallBackBackupDir = Path.GetFullPath($"..{Path.DirectorySeparatorChar}..{Path.DirectorySeparatorChar}backups");
                if (!Directory.Exists(fallBackBackupDir))
                {
                    Directory.CreateDirectory(fallBackBackupDir);
                    path = fallBackBackupDir;
                }
                path = fallBackBackupDir;
            }

            // The name is built as backup-<licence number>-day-month-year_hour-minute-second.zip
            // with unpadded fields, so a time of 9:07:03 becomes "_9-7-3". A separator is added
            // only when the folder path lacks a trailing one.
            if (path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                zipFileName = path + "backup-" + XDLicence.Number + "-" + DateTime.Now.Day + "-" + DateTime.Now.Month + "-" + DateTime.Now.Year + "_" + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second + ".zip";
            else
                zipFileName = path + Path.DirectorySeparatorChar + "backup-" + XDLicence.Number + "-" + DateTime.Now.Day + "-" + DateTime.Now.Month + "-" + DateTime.Now.Year + "_" + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second + ".zip";

            using (ZipFile zip = new ZipFile())
            {
                // With AsNecessary, Zip64 extensions are written only when an entry or the archive
                // exceeds the classic zip size or count limits, so small backups stay readable by
                // plain zip tools.
                zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                // The password is set before any entry is added, so it applies to every entry. The
                // restore reads the archive with the same GDPR password setting, so both settings
                // must match when restoring.
                if (GlobalVars.GDPR.UseBackupPassword)
                {
                    zip.Password = GlobalVars.GDPR.BackupPassword;
                }
                // Every save callback resends both the total and the transferred byte count, so
                // subscribers rescale on each event instead of keeping their own maximum.
                zip.SaveProgress += (sender, e) =>
                {
                    var maxProgress = new SetMaxProgressArgs();
                    maxProgress.Count = e.TotalBytesToTransfer;
                    OnSetMaxProgress(this, maxProgress);

                    var incProgress = new IncrementProgressArgs();
                    incProgress.Progress = e.BytesTransferred;
                    OnSetCurrentProgress(this, incProgress);
                };
                // For SQLite, the database file is stored at the archive root ("."). The restore
                // recognizes it there by its ".db" ending.
                if (IniFile.DbType == (int)IniFile.DatabaseType.SQLite)
                {
                    // This trims everything before the first "..//" and makes the rest absolute.
                    // For example, "x/..//data/" becomes the full path of "..//data/". Because
                    // dbPath is a field, the trimmed value persists for later calls on the same
                    // instance.
                    if (dbPath.Contains("..//"))
                    {
                        dbPath = Path.GetFullPath(dbPath.Substring(dbPath.IndexOf("..//")));
                    }
                    Console.WriteLine(dbPath);
                    // A DbName that already contains a separator is used as a full path. Otherwise
                    // it is appended to dbPath with no separator in between, so dbPath must end
                    // with one.
                    if (IniFile.DbName.Contains($"{Path.DirectorySeparatorChar}"))
                    {
                        zip.AddFile(IniFile.DbName, ".");                            
                    }
                    else
                    {
                        zip.AddFile(dbPath + IniFile.DbName, ".");
                    }
                }
                else
                {
                    // The dump is written as <DbName>.sql in the current directory. The loop then
                    // polls every 5 seconds until the file can be opened exclusively and is
                    // non-empty, so the zip never reads a half-written dump.
                    sqlName = CreateDump(IniFile.DbServer, IniFile.DbPort.ToString(), IniFile.DbUser, IniFile.DbPassword, IniFile.DbName);
                    while (!IsFileReady(sqlName))
                    {
                        Thread.Sleep(5000);
                    }
                    // The bare relative name puts the dump at the archive root, where the restore
                    // looks for an entry containing ".sql".
                    zip.AddFile(sqlName);
                }

                //if POS STORE
                if (XDLicence.DefaultXDProg != RalnoRa.License.XDProg.Backup)
                {
                    //go back one folder
                    int index = dbconfPath.LastIndexOf(Path.DirectorySeparatorChar);
                    // This strips the last path segment. "/app/conf/xml" gives "/app/conf", while
                    // "/app/conf/xml/" only loses its trailing separator and gives
                    // "/app/conf/xml".
                    var confDir = dbconfPath.Substring(0, index);
                    var targetDir = "dbconf";
                    // Files whose names match the quoted pattern are left out. The selected files
                    // are stored under "dbconf" in the archive, which the restore later extracts
                    // two levels up with a ".res" suffix.
                    zip.AddSelectedFiles("name != '*POS_COMBO_BOX_FUNCTION_BUTTON*'", confDir, targetDir);
                }

                // Entry contents are read while saving, so every source file must be complete and
                // present at this point. The MySQL dump is deleted only after this call.
                zip.Save(zipFileName);

                // The dump is removed once it is inside the archive. The placeholder name from the
                // SQLite path never reaches this delete because of the type check.
                if (IniFile.DbType == (int)IniFile.DatabaseType.MySQL && File.Exists(sqlName))
                {
                    File.Delete(sqlName);
                }

                if (XDLicence.DefaultXDProg != RalnoRa.License.XDProg.Backup)
                {
                    // A missing schedule is created with empty lists so the following Add calls
                    // have a list to append to.
                    if (GlobalVars.GlobalBackupSchedule == null)
                        GlobalVars.GlobalBackupSchedule = new BackupSchedule()
                        {
                            BackupList = new List<DateTime>(),
                            RestoreList = new List<DateTime>(),
                            NextBackup = DateTime.Now
                        };

                    // The next backup date is now plus the configured number of days; a setting of
                    // 7 places it one week ahead.
                    GlobalVars.GlobalBackupSchedule.NextBackup = DateTime.Now.AddDays(IniFile.TerminalConfiguration.BackupSchedule);
                    GlobalVars.GlobalBackupSchedule.BackupList.Add(DateTime.Now);

                    var json = JsonConvert.SerializeObject(GlobalVars.GlobalBackupSchedule);

                    // The schedule file goes to the configured BackupPath when that folder exists,
                    // otherwise to ../../backups. This can differ from the folder that received
                    // the zip.
                    var backupDir = Path.GetFullPath($"..{Path.DirectorySeparatorChar}..{Path.DirectorySeparatorChar}backups");
                    if (!string.IsNullOrEmpty(IniFile.TerminalConfiguration.BackupPath) && Directory.Exists(IniFile.TerminalConfiguration.BackupPath))
                    {
                        backupDir = IniFile.TerminalConfiguration.BackupPath;
                    } else if (!Directory.Exists(backupDir))
                    {
                        Directory.CreateDirectory(backupDir);
                    }

                    // The false argument truncates the file, so each write replaces the whole
                    // schedule rather than appending to it.
                    using (var writer = new StreamWriter(backupDir + Path.DirectorySeparatorChar + "BackupSettings.json", false))
                    {
                        writer.Write(json);
                    }
                }

                // Success is judged only by whether the zip exists on disk. Exceptions thrown
                // earlier skip both branches and raise no event here; StartBackup's completion
                // handler reports them instead.
                if (!File.Exists(zipFileName))
                {
                    // Create error
                    var arg = new ReturnCodeArgs();
                    arg.Code = BackupCompletedStatus.Error;
                    OnSetBackupCompleted(this, arg);
                    return null;
                }
                else
                {
                    var arg = new ReturnCodeArgs();
                    arg.Code = BackupCompletedStatus.Success;
                    OnSetBackupCompleted(this, arg);
                    return zipFileName;
                }
            }
        }

        /// <summary>
        /// Create the MySqlDump file
        /// </summary>
        /// <param name="server"></param>
        /// <param name="port"></param>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public string CreateDump(string server, string port, string user, string password, string dbName)
        {            
            // The flag is static, so this wait spans all instances. A second dump polls every 500
            // ms until the first one resets the flag in either the success path or the catch.
            while (BackupInProgress)
            {
                Thread.Sleep(500);
            }
            BackupInProgress = true;
            try
            {
                // The relative name resolves against the current working directory, both for
                // writing here and for the caller that zips and deletes it.
                var sqlFile = dbName + ".sql";
                // Two export routes exist: the external mysqldump tool, or the MySqlBackup library
                // running inside this process.
                if (IniFile.BackupWithMySQLDump)
                {                    
                    ProcessStartInfo startInfo = new ProcessStartInfo();                    
                    startInfo.FileName = IniFile.MySQLDumpPath;
                    // Each value is wrapped by QuoteArgument, so spaces and quotes survive as
                    // single arguments. The password follows -p with no space because the mysql
                    // client tools only take an attached value. --databases adds the CREATE
                    // DATABASE and USE statements to the dump, and the result file is given as an
                    // absolute path.
                    startInfo.Arguments = "-h " + QuoteArgument(server) + " -P " + QuoteArgument(port) + " -u " + QuoteArgument(user) + " -p" + QuoteArgument(password) + " --max_allowed_packet=4G --databases " + QuoteArgument(dbName) + " --result-file=" + QuoteArgument(Path.GetFullPath(sqlFile));
                    startInfo.CreateNoWindow = true;
                    startInfo.UseShellExecute = false;
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    Process clientProcess = new Process() { StartInfo = startInfo };
                    clientProcess.Start();
                    // The wait has no timeout. A non-zero exit code becomes an exception, which
                    // the catch below turns into a reset flag before rethrowing.
                    clientProcess.WaitForExit();
                    if (clientProcess.ExitCode != 0)
                        throw new Exception("mysqldump exited with code " + clientProcess.ExitCode);
                }
                else
                {

                    // The connection string is built by concatenation from the caller's values.
                    // convertzerodatetime lets MySqlConnector read zero dates instead of failing
                    // on them.
                    using (var db = new MySqlConnection("server=" + server + ";user=" + user + ";port=" + port + ";pwd=" + password + ";database=" + dbName + ";convertzerodatetime=true;DefaultCommandTimeout=" + IniFile.DbCommandTimeout + ";ConnectionLifetime=" + IniFile.DbConnectionLifetime +";"))
                    {
                        using (var cmd = new MySqlCommand())
                        {
                            using (var mb = new MySqlBackup(cmd))
                            {
                                // The command must be bound to the opened connection before any
                                // export call, because MySqlBackup issues all its queries through
                                // this command.
                                cmd.Connection = db;
                                db.Open();
                                //Export only tables for now
                                mb.ExportInfo.ExportViews = false;
                                mb.ExportInfo.ExportTriggers = false;
                                mb.ExportInfo.ExportFunctions = false;
                                // SelectCount makes the library count rows up front, so
                                // TotalRowsInAllTables holds a real total for the progress
                                // maximum.
                                mb.ExportInfo.GetTotalRowsMode = GetTotalRowsMethod.SelectCount;//exclude resources from backup so that we don't get new image backup files on bad slow internet connections, also a big problem when we have enormous databases
                                if (IniFile.TerminalConfiguration.TerminalMisc.ExcludeResourcesFromBackup)
                                    mb.ExportInfo.ExcludeTables.Add("resources");
                                // Row progress is reported across all tables combined, using the
                                // same On* helpers as the zip stage, so one progress bar serves
                                // both stages.
                                mb.ExportProgressChanged += (sender, e) =>
                                {
                                    var maxProgress = new SetMaxProgressArgs();
                                    maxProgress.Count = e.TotalRowsInAllTables;
                                    OnSetMaxProgress(this, maxProgress);

                                    var incProgress = new IncrementProgressArgs();
                                    incProgress.Progress = e.CurrentRowIndexInAllTables;
                                    OnSetCurrentProgress(this, incProgress);
                                };
                                // These two tables are always left out of the dump, while
                                // "resources" is left out only when the terminal setting asks for
                                // it.
                                mb.ExportInfo.ExcludeTables.Add("customers");
                                mb.ExportInfo.ExcludeTables.Add("UpdateFile");
                                mb.ExportToFile(Path.GetFullPath(sqlFile));
                                // An error recorded by the library is rethrown, so the caller sees
                                // the failure and the catch resets the flag.
                                if (mb.LastError != null) throw mb.LastError;
                                db.Close();
                            }
                        }
                    }
                }
                BackupInProgress = false;
                return sqlFile;
            }
            catch(Exception ex)
            {
                BackupInProgress = false;
                throw ex;
            }
        }

        /// <summary>
        /// Quote a value as a single process argument
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Quotes follow the Windows command-line parsing rule, where backslashes are literal
            // unless they precede a quote. A null or empty value becomes "", which still counts as
            // one empty argument.
            if (string.IsNullOrEmpty(value))
                return "\"\"";
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // A run of n backslashes before a quote becomes 2n+1 backslashes, then the quote.
                // For a\"b the single backslash becomes three, giving "a\\\"b".
                if (c == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes are doubled so they do not escape the closing quote. C:\dir\
            // becomes "C:\dir\\".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Quote a value as a MySQL identifier
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            // Backticks inside the name are doubled and the whole name is wrapped in backticks, so
            // a`b becomes `a``b`. A null name becomes an empty quoted identifier.
            return "`" + (name ?? string.Empty).Replace("`", "``") + "`";
        }

        /// <summary>
        /// Quote a value as one argument inside the generated batch or shell script
        /// </summary>
        private static string QuoteShellArgument(string value)
        {
            // In a batch file, % must be doubled and " is doubled inside double quotes, so 50%
            // becomes "50%%". In bash, each ' is closed, escaped and reopened, so it's becomes
            // 'it'\''s'.
            if (Platform.IsWindows)
                return "\"" + (value ?? string.Empty).Replace("%", "%%").Replace("\"", "\"\"") + "\"";
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// Full path of an archive entry under the given folder, or null if it lies outside it
        /// </summary>
        private static string ResolveEntryPath(string baseDir, string entryName, string suffix)
        {
            // An empty base means the current directory. The trailing separator keeps a sibling
            // such as "/data2" from passing a prefix test against "/data".
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            // The base is concatenated without a separator, so callers pass folders ending in one.
            // For example, base "..//..//", entry "dbconf/a.xml" and suffix ".res" resolve to
            // <root>dbconf/a.xml.res, while an entry such as "../../x" resolves outside the root
            // and yields null.
            string fullPath = Path.GetFullPath((baseDir ?? string.Empty) + entryName + suffix);
            // The ordinal comparison is case-sensitive. A null result makes every caller skip the
            // entry.
            return fullPath.StartsWith(root, StringComparison.Ordinal) ? fullPath : null;
        }

        /// <summary>
        /// Start the database backup in another thread
        /// </summary>
        public void StartBackup(string path)
        { 
            // The zip name returned by the foreground call is discarded. Callers learn the outcome
            // only from BackupCompleted.
            try
            {
                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += (object sender, DoWorkEventArgs e) =>
                {
                    StartBackupInForeground(path);
                };
                backgroundWorker.RunWorkerAsync();
                backgroundWorker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                {                  
                    // An exception thrown inside DoWork arrives here as e.Error. It is logged and
                    // turned into an Error completion, since StartBackupInForeground raised no
                    // event in that case.
                    if (e.Error != null)
                    {
                        Log.Write(e.Error);
                        var arg1 = new ReturnCodeArgs();
                        arg1.Code = BackupCompletedStatus.Error;
                        OnSetBackupCompleted(this, arg1);
                    }
                };
            }
            catch (Exception ex)
            {                
                // This catch covers only the setup of the worker, not the backup itself, which
                // runs later on the worker thread.
                Log.Write(ex);
                //Create error
                var arg = new ReturnCodeArgs();
                arg.Code = BackupCompletedStatus.Error;
                OnSetBackupCompleted(this, arg);
            }
        }

        /// <summary>
        /// Restore the database from a backup file
        /// </summary>
        /// <param name="path">Path to backup file</param>
        public bool StartRestoreInForeground(string path)
        {
            string filePath = path;
            // This placeholder is replaced when a ".sql" entry is extracted. If none is extracted,
            // the delete after the import finds no such file.
            string sqlFilePath = "filler.sql";
            var hasSQLFile = false;
            var hasDbFile = false;
            var arg4 = new ReturnCodeArgs();
            // Set only after the existing MySQL database has been dropped. The general catch then
            // drops the half-imported database again, and the flag is cleared once the import has
            // finished.
            var importPending = false;

            //Stop restore while terminal is offline
            if (GlobalVars.IsOffline)
            {
                // The restore is refused before the archive is opened: the offline status is
                // raised and false is returned.
                arg4.Code = BackupCompletedStatus.OfflineRestoreNotAllowed;
                OnSetRestoreCompleted(this, arg4);
                return false;
            }

            try
            {
                if (File.Exists(filePath))
                {
                    // Entries that are not database files are extracted two levels above the
                    // current directory with a ".res" suffix, so existing files there are not
                    // overwritten.
                    String folderpath = "..//..//";

                    //extrair para a pasta
                    using (var stream = new ZipInputStream(System.IO.File.OpenRead(filePath)))
                    {
                        if (GlobalVars.GDPR.UseBackupPassword)
                        {
                            stream.Password = GlobalVars.GDPR.BackupPassword;
                        }

                        ZipEntry entry;
                        // The zip is read sequentially. After each GetNextEntry, Read returns that
                        // entry's bytes until it returns 0, which ends the copy loop.
                        while ((entry = stream.GetNextEntry()) != null)
                        {
                            if (!entry.IsDirectory)
                            {
                                if (entry.FileName != "")
                                {
                                    // Both flags are set for every entry whatever the configured
                                    // database type. They drive the mismatch and missing-file
                                    // checks after the loop.
                                    if(entry.FileName.Contains(".sql"))
                                    {
                                        hasSQLFile = true;
                                    }
                                    if (entry.FileName.EndsWith(".db"))
                                    {
                                        hasDbFile = true;
                                    }

                                    // For MySQL, a ".sql" entry is written to the current
                                    // directory under its entry name and remembered in
                                    // sqlFilePath, so the last such entry is the one imported. Any
                                    // other entry, a ".db" file included, goes to ../../ with
                                    // ".res" appended.
                                    if (IniFile.DbType == (int)IniFile.DatabaseType.MySQL)
                                    {
                                        if (entry.FileName.Contains(".sql"))
                                        {
                                            var entryPath = ResolveEntryPath(string.Empty, entry.FileName, string.Empty);
                                            if (entryPath == null) continue;
                                            sqlFilePath = entryPath;
                                            using (FileStream output = System.IO.File.Create(entryPath))
                                            {
                                                int length = 2048;
                                                var buffer = new byte[2048];
                                                while (true)
                                                {
                                                    length = stream.Read(buffer, 0, buffer.Length);
                                                    if (length <= 0) break;
                                                    output.Write(buffer, 0, length);
                                                }
                                                output.Close();
                                            }
                                        }
                                        else
                                        {
                                            // current directory. Backup will not overwrite any files if we don't do that
                                            var entryPath = ResolveEntryPath(folderpath, entry.FileName, ".res");
                                            if (entryPath == null) continue;
                                            using (FileStream output = System.IO.File.Create(entryPath))
                                            {
                                                int length = 2048;
                                                var buffer = new byte[2048];
                                                while (true)
                                                {
                                                    length = stream.Read(buffer, 0, buffer.Length);
                                                    if (length <= 0) break;
                                                    output.Write(buffer, 0, length);
                                                }
                                                output.Close();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For SQLite, ".db" entries are written beside the live
                                        // database folder as "<name>.res", so the running database
                                        // file is not replaced here. The base folder must end with
                                        // a separator.
                                        if (entry.FileName.EndsWith(".db"))
                                        {
                                            hasDbFile = true;
                                            Console.WriteLine(Constant.PathServerDatabase);
                                            // current directory. Backup will not overwrite any files if we don't do that
                                            var entryPath = ResolveEntryPath(Constant.PathServerDatabase, entry.FileName, ".res");
                                            if (entryPath == null) continue;
                                            using (FileStream output = System.IO.File.Create(entryPath))
                                            {
                                                int length = 2048;
                                                var buffer = new byte[2048];
                                                while (true)
                                                {
                                                    length = stream.Read(buffer, 0, buffer.Length);
                                                    if (length <= 0) break;
                                                    output.Write(buffer, 0, length);
                                                }
                                                output.Close();
                                            }
                                        }
                                        else
                                        {
                                            // current directory. Backup will not overwrite any files if we don't do that
                                            var entryPath = ResolveEntryPath(folderpath, entry.FileName, ".res");
                                            if (entryPath == null) continue;
                                            using (FileStream output = System.IO.File.Create(entryPath))
                                            {
                                                int length = 2048;
                                                var buffer = new byte[2048];
                                                while (true)
                                                {
                                                    length = stream.Read(buffer, 0, buffer.Length);
                                                    if (length <= 0) break;
                                                    output.Write(buffer, 0, length);
                                                }
                                                output.Close();
                                            }
                                        }
                                    }


                                }
                            }
                            else if (entry.IsDirectory)
                            {
                                // Folders are created under ../../, matching where the ".res"
                                // files are written, so entries such as dbconf/... have a folder
                                // to land in.
                                var directoryPath = ResolveEntryPath(folderpath, entry.FileName, string.Empty);
                                if (directoryPath != null && !Directory.Exists(directoryPath))
                                {
                                    Directory.CreateDirectory(directoryPath);
                                }

                            }
                        }
                        stream.Close();


                        // An archive with neither a ".sql" nor a ".db" entry raises a translated
                        // FileNotFoundException. That exception is logged and rethrown by the
                        // matching catch below without any drop.
                        if (!hasSQLFile && !hasDbFile)
                        {
                            throw new System.IO.FileNotFoundException(Localization.Language.Translate(9026));
                        }

                        // A MySQL setup given only a ".db" file, or a SQLite setup given only a
                        // ".sql" file, reports DatabaseMismatch and returns false before the
                        // database is touched. With bool operands, & gives the same result as &&.
                        if ((IniFile.DbType == (int)IniFile.DatabaseType.MySQL & hasDbFile && !hasSQLFile) || (IniFile.DbType == (int)IniFile.DatabaseType.SQLite & hasSQLFile && !hasDbFile))
                        {
                            arg4.Code = BackupCompletedStatus.DatabaseMismatch;
                            OnSetRestoreCompleted(this, arg4);
                            return false;
                        }

                        // The MySQL import runs in this order: raise the packet limit, drop the
                        // database, recreate it on a connection that names no database, then
                        // import through the mysql tool or MySqlBackup.
                        if (IniFile.DbType == (int)IniFile.DatabaseType.MySQL)
                        {
                            

                            // This connection string names the database. It is used only by the
                            // MySqlBackup import, after the database has been recreated.
                            var str = "server=" + IniFile.DbServer + ";user=" + IniFile.DbUser + ";port=" + IniFile.DbPort + ";pwd=" + IniFile.DbPassword + ";database=" + IniFile.DbName + ";charset=utf8;";
                            try
                            {
                                // The server evaluates the product as 1 GiB. The statement needs
                                // global privileges, so a failure is ignored and the import
                                // proceeds with the current limit.
                                Db.CurrentDatabase.ExecuteCommand("SET GLOBAL max_allowed_packet=1024*1024*1024;");
                            }
                            catch (Exception ex1)
                            {
                                //ignore this exception
                            }
                            //Drop database
                            try
                            {
                                // Errors while dropping are only logged, so the import still runs
                                // on first setup. Errors while recreating stop the restore.
                                try
                                {
                                    // The identifier is backtick-quoted by QuoteIdentifier.
                                    // importPending is set only after a successful drop, so the
                                    // cleanup below never drops a database this restore did not
                                    // clear.
                                    Db.CurrentDatabase.ExecuteCommand("DROP DATABASE " + QuoteIdentifier(IniFile.DbName));
                                    importPending = true;
                                }
                                catch (Exception dropEx)
                                {
                                    Log.Write("Restore Exception dropping database: " + dropEx);
                                    //ignore exception, normal on first setup
                                }
                                //recreate database using a different connection string as the old connection might not exist anymore and the query would fail
                                MySqlConnection dbConnection = new MySqlConnection(Constant.MySQLConnectionString
                                    .Replace("<<SERVER>>", IniFile.DbServer)
                                    .Replace("<<PORT>>", IniFile.DbPort.ToString())
                                    .Replace("<<USERNAME>>", IniFile.DbUser)
                                    .Replace("<<PASSWORD>>", IniFile.DbPassword)                                       
                                    .Replace("<<EXTRAOPTIONS>>", IniFile.DbExtraOptions)
                                    .Replace("<<DBPOOL>>", IniFile.DbPool)
                                );
                                try
                                {
                                    int response = -1;
                                    // Up to three attempts are made, 1 second apart. Failing twice
                                    // and succeeding on the third attempt still sets response to
                                    // 0; three failures leave it at -1 and throw the translated
                                    // error.
                                    for (int i = 0; i < 3; i++) {
                                        try{
                                            dbConnection.Open();
                                            response = 0;
                                            break;
                                        }
                                        catch(Exception ex2)
                                        {
                                            Thread.Sleep(1000);
                                        }
                                    }
                                    if (response != 0)
                                        throw new Exception(Localization.Language.Translate(44328));

                                    // "if not exists" keeps this from failing when the drop above
                                    // did not happen.
                                    MySqlCommand cmd = new MySqlCommand("create database if not exists " + QuoteIdentifier(IniFile.DbName) + " CHARACTER SET utf8 COLLATE utf8_general_ci;", dbConnection);
                                    cmd.ExecuteNonQuery();
                                }
                                catch (Exception e)
                                {
                                    Log.Write("Restore Error recreating database: " + e);
                                    throw e;
                                }
                                finally
                                {
                                    // The finally closes and disposes the connection whether
                                    // creation succeeded or failed. Errors are logged here and
                                    // again by the outer catch before reaching the general restore
                                    // catch.
                                    dbConnection.Close();
                                    dbConnection.Dispose();
                                }
                            }
                            catch (Exception e)
                            {
                                Log.Write("Restore Exception recreating database: " + e);
                                throw;
                            }

                            // The mysql client path is derived by replacing every "mysqldump" in
                            // the dump tool path, so /usr/bin/mysqldump becomes /usr/bin/mysql.
                            // Folder names containing that word change too.
                            if (IniFile.BackupWithMySQLDump)
                            {
                                //Restore database
                                var mysqlPath = IniFile.MySQLDumpPath.Replace("mysqldump", "mysql");

                                StringBuilder sb = new StringBuilder();
                                if (Platform.IsWindows)
                                {
                                    sb.AppendLine("@echo off");
                                }
                                else
                                {
                                    sb.AppendLine("#!/bin/bash");
                                }
                                // The import relies on input redirection ("<"), which needs a
                                // shell, so the command is written into a script. Password and
                                // file path go through QuoteShellArgument, while host, port, user
                                // and database name are inserted as they are.
                                sb.AppendLine(string.Format(@"""{0}"" --host={1} --port={2} --user={3} --password={4} {5} < {6}",
                                    mysqlPath,
                                    IniFile.DbServer,
                                    IniFile.DbPort,
                                    IniFile.DbUser,
                                    QuoteShellArgument(IniFile.DbPassword),
                                    IniFile.DbName,
                                    QuoteShellArgument(Path.GetFullPath(sqlFilePath))

                               ));
                                if (Platform.IsWindows)
                                {
                                    sb.AppendLine("exit");
                                }

                                // A random GUID name in the current directory keeps concurrent
                                // restores from overwriting each other's script. The finally below
                                // deletes it even when starting the process fails.
                                var guid = Guid.NewGuid();
                                string fileName = null;
                                if (Platform.IsWindows)
                                {
                                    fileName = guid.ToString() + ".bat";
                                }
                                else
                                {
                                    fileName = guid.ToString() + ".sh";
                                }
                                File.WriteAllText(fileName, sb.ToString());                                    

                                ProcessStartInfo startInfo = new ProcessStartInfo();
                                // On Windows the .bat file is started directly. Elsewhere bash
                                // receives the script's absolute path as its single argument,
                                // quoted by QuoteArgument.
                                if (Platform.IsWindows)
                                {
                                    startInfo.FileName = fileName;
                                }
                                else
                                {
                                    startInfo.FileName = "/bin/bash";
                                    startInfo.Arguments = QuoteArgument(Path.GetFullPath(fileName));
                                }
                                startInfo.CreateNoWindow = true;
                                startInfo.UseShellExecute = false;
                                startInfo.RedirectStandardInput = false;
                                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                                Process clientProcess = new Process() { StartInfo = startInfo };
                                try
                                {
                                    clientProcess.Start();
                                    clientProcess.WaitForExit();
                                    // After the client exits, the loop polls every 5 seconds until
                                    // the SQL file can be opened exclusively and is non-empty,
                                    // before it is deleted further down.
                                    while (!IsFileReady(sqlFilePath))
                                    {
                                        Thread.Sleep(5000);
                                    }
                                }
                                finally
                                {
                                    File.Delete(fileName);
                                }
                            }
                            
                            else
                            {
                                using (MySqlConnection db = new MySqlConnection(str))
                                {
                                    using (MySqlCommand cmd = new MySqlCommand())
                                    {
                                        using (MySqlBackup mb = new MySqlBackup(cmd))
                                        {
                                            cmd.Connection = db;
                                            db.Open();
                                            // Progress is reported every 100 ms as a percentage
                                            // against a fixed maximum of 100. The cast truncates,
                                            // so 42.7 percent is reported as 42.
                                            mb.ImportInfo.IntervalForProgressReport = 100;
                                            mb.ImportProgressChanged += (sender, e) =>
                                            {
                                                var maxProgress = new SetMaxProgressArgs();
                                                maxProgress.Count = 100;
                                                OnSetMaxProgress(this, maxProgress);

                                                var incProgress = new IncrementProgressArgs();
                                                incProgress.Progress = (long)e.PercentageCompleted;
                                                OnSetCurrentProgress(this, incProgress);
                                            };
                                            mb.ImportFromFile(sqlFilePath);
                                            // An error recorded by the library is rethrown, which
                                            // sends control to the general catch and its cleanup
                                            // drop.
                                            if (mb.LastError != null) throw mb.LastError;
                                            db.Close();
                                        }
                                    }
                                }
                            }
                        }

                    }

                    //----------------------------  
                    //-DELETE SQL AFTER RESTORE-
                    importPending = false;
                    // The extracted SQL file is deleted once imported. The ".res" files and the
                    // SQLite ".db.res" stay on disk.
                    if (IniFile.DbType == (int)IniFile.DatabaseType.MySQL && File.Exists(sqlFilePath))
                    {
                        File.Delete(sqlFilePath);
                    }

                    //------------------------------
                    //-SAVE Backup restaured date-
                    // A program that has made no backup yet has no schedule: start one as the backup does,
                    // or the restore would fail here after the import.
                    if (GlobalVars.GlobalBackupSchedule == null)
                        GlobalVars.GlobalBackupSchedule = new BackupSchedule()
                        {
                            BackupList = new List<DateTime>(),
                            RestoreList = new List<DateTime>(),
                            NextBackup = DateTime.Now
                        };
                    // The restore time is appended to the shared schedule, which is then
                    // serialized in full.
                    GlobalVars.GlobalBackupSchedule.RestoreList.Add(DateTime.Now);

                    var json = JsonConvert.SerializeObject(GlobalVars.GlobalBackupSchedule);

                    // Unlike the backup path, a fallback to ../../backups is also saved into the
                    // terminal configuration as BackupPath, so later runs use that folder.
                    var backupDir = Path.GetFullPath($"..{Path.DirectorySeparatorChar}..{Path.DirectorySeparatorChar}backups");
                    if (!string.IsNullOrEmpty(IniFile.TerminalConfiguration.BackupPath) && Directory.Exists(IniFile.TerminalConfiguration.BackupPath))
                    {
                        backupDir = IniFile.TerminalConfiguration.BackupPath;
                    }
                    else
                    {
                        if (!Directory.Exists(backupDir))
                        {
                            Directory.CreateDirectory(backupDir);
                        }
                        IniFile.TerminalConfiguration.BackupPath = backupDir;
                        new TerminalProvider().Save(IniFile.TerminalConfiguration, false);
                    }

                    var backupPath = backupDir + Path.DirectorySeparatorChar + "BackupSettings.json";
                    // Unlike backup, the restore writes the schedule file only for Portugal.
                    // The file is created empty first if it does not exist.
                    if(XDLicence.ClientCountryCode == (int)CountryCode.Portugal)
                    {
                        if (!File.Exists(backupPath))
                        {
                            using (File.Create(backupPath)) { };
                        }
                        using (var writer = new StreamWriter(backupPath, false))
                        {
                            writer.Write(json);
                        }
                    }

                    // Both flags are set to StatusON and written out with IniFile.Save after the
                    // import.
                    IniFile.VerifyDatabase = MiscFunc.Settings.Constant.StatusON;
                    IniFile.CheckDatabase = MiscFunc.Settings.Constant.StatusON;
                    IniFile.Save();

                    var arg3 = new ReturnCodeArgs();
                    if ((IniFile.DbType == (int)IniFile.DatabaseType.MySQL & hasDbFile && !hasSQLFile) || (IniFile.DbType == (int)IniFile.DatabaseType.SQLite & hasSQLFile && !hasDbFile))
                    {
                        arg3.Code = BackupCompletedStatus.DatabaseMismatch;
                        OnSetRestoreCompleted(this, arg3);
                        return false;
                    }
                    // Success is raised and true is returned only after the import, cleanup,
                    // schedule and ini writes have all completed without an exception.
                    arg3.Code = BackupCompletedStatus.Success;
                    OnSetRestoreCompleted(this, arg3);
                    return true;
                }
                else
                {
                    // A path that does not exist is reported the same way as an archive with no
                    // database entry.
                    throw new System.IO.FileNotFoundException(Localization.Language.Translate(9026));
                }

            }
            catch (System.IO.FileNotFoundException ex1)
            {
                // Missing-file errors are logged and rethrown unchanged. No restore event is
                // raised here; StartRestore's completion handler reports Error.
                Log.Write(ex1);
                throw;
            }
            catch (Exception ex)
            {
                //Drop database
                if (importPending)
                {
                    try
                    {
                        Db.CurrentDatabase.ExecuteCommand("DROP DATABASE " + QuoteIdentifier(IniFile.DbName));
                    }
                    catch (Exception dropEx)
                    {
                        Log.Write(dropEx);
                    }
                }
                throw ex;
            }
        }

        /// <summary>
        /// The flag is shared by every instance and is read and written only by CreateDump.
        /// </summary>
        public static bool BackupInProgress = false;

        /// <summary>
        /// An exclusive open fails while another process still holds the file. That failure, or a
        /// missing file, returns false, and so does an empty file, so callers keep waiting until
        /// content exists and the file is released.
        /// </summary>
        public bool IsFileReady(string sFilename)
        {
            // If the file can be opened for exclusive access it means that the file
            // is no longer locked by another process.
            try
            {
                using (System.IO.FileStream inputStream = System.IO.File.Open(sFilename, System.IO.FileMode.Open,
                    System.IO.FileAccess.Read, System.IO.FileShare.None))
                {
                    if (inputStream.Length > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// The bool result is discarded. Callers learn the outcome from RestoreCompleted, including
        /// the Error status raised below for any exception that escapes the foreground call.
        /// </summary>
        public void StartRestore(string path)
        {           
            try
            {
                BackgroundWorker backgroundWorker = new BackgroundWorker();                              
                backgroundWorker.DoWork += (object sender, DoWorkEventArgs e) =>
                {
                    StartRestoreInForeground(path);
                };
                backgroundWorker.RunWorkerAsync();
                backgroundWorker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                {
                    if (e.Error != null)
                    {
                        Log.Write(e.Error);
                        var arg1 = new ReturnCodeArgs();
                        arg1.Code = BackupCompletedStatus.Error;
                        OnSetRestoreCompleted(this, arg1);
                    }
                };
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                //Create error
                var arg = new ReturnCodeArgs();
                arg.Code = BackupCompletedStatus.Error;
                OnSetRestoreCompleted(this, arg);
            }
        }
        #region Public ArgsHolder Classes

        /// <summary>
        /// Carries the outcome of a backup or restore to the completion event subscribers.
        /// </summary>
        public class ReturnCodeArgs : EventArgs
        {
            public BackupCompletedStatus Code { get; set; }
        }

        

        public class IncrementProgressArgs : EventArgs
	    {
		    /// <summary>
		    /// Holds an absolute position, compared against the most recent
		    /// SetMaxProgressArgs.Count.
		    /// </summary>
		    public long Progress {get;set;}
	    }

        public class SetMaxProgressArgs : EventArgs
        {
            public long Count { get; set; }
        }

        public class CurrentActionArgs : EventArgs
        {
	    public BackupAction CurrentAction { get; set; }
	}

	#endregion

        #region Enums
        /// <summary>
        /// Backup completion uses Success or Error. Restore completion can use any of the four
        /// values.
        /// </summary>
        public enum BackupCompletedStatus
        {
            Success,
            DatabaseMismatch,
            OfflineRestoreNotAllowed,
            Error
        }

	public enum BackupAction
	{
		DumpingDatabase,
		CompressingFiles
	}
	#endregion

    }
}
