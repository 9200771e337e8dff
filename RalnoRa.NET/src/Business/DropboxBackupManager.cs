/*
 * Builds a zip of the chosen local data (the SQLite database file or a MySQL dump, the settings
 * folder, document layouts and user images), uploads it to a Dropbox folder, and restores a chosen
 * backup from that folder. Settings are read once in the constructor. They decide what goes into
 * the zip and when the next automatic backup is due, and the last-backup date is saved back only
 * after a successful upload. Progress from the zip library, the dump/restore utility and the
 * Dropbox upload is turned into percentages and raised again through CurrentProgress. Each step
 * also announces a localized text through CurrentOperation. CheckAndBackupToDropbox is the static
 * entry point: it either starts a background backup or arms a one-shot timer for the due time.
 */
namespace RalnoRa.Business
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Ionic.Zip;
    using Newtonsoft.Json;
    using RalnoRa.Data;
    using RalnoRa.Entities;
    using RalnoRa.Utils;
    using RalnoRa.Utils.Localization;
    using Path = System.IO.Path;

    /// <summary>
    /// Classe responsável pelo gerenciamento dos backups na nuvem do sistema (Backup One).
    /// </summary>
    public class DropboxBackupManager
    {
        #region Private Members

        /// <summary>
        /// Item count reported by the restore utility; it stays zero until a positive count
        /// arrives, and restore progress is not raised before then.
        /// </summary>
        private long maxRestoreProgress;

        /// <summary>
        /// Item count reported by the dump utility during backup; dump progress is not raised while
        /// it is zero.
        /// </summary>
        private long maxBackupProgress;

        /// <summary>
        /// Last dump percentage raised, so the same value is not raised twice in a row.
        /// </summary>
        private long backupProgress;

        /// <summary>
        /// Static, so the one-shot timer stays referenced between calls, because an unreferenced
        /// System.Threading.Timer can be collected before it fires; each scheduling call replaces
        /// it.
        /// </summary>
        private static System.Threading.Timer backupTimer;

        #endregion
        /// <summary>
        /// Evento de progresso do backup ou restore
        /// </summary>
        public event EventHandler<IncrementProgressArgs> CurrentProgress;
        /// <summary>
        /// Raised with a localized text at the start of each backup or restore step;
        /// CheckAndBackupToDropbox writes these texts to the log.
        /// </summary>
        public event EventHandler<DropboxOperationArgs> CurrentOperation;

        /// <summary>
        /// Objeto de configurações da nuvem.
        /// </summary>
        private DropboxBackupConfig config = new DropboxBackupConfig();

        /// <summary>
        /// Provedor para persistencia na leitura e gravação de configurações no XML.
        /// </summary>
        private ConfigProvider provider = new ConfigProvider();

        /// <summary>
        /// Folder of the SQLite database. BackupAsync may store a trimmed absolute form back here,
        /// and the database file name is appended to it with no separator added.
        /// </summary>
        private string dbPath = Constant.PathServerDatabase;
        /// <summary>
        /// Absolute path of the settings file; BackupAsync archives the folder holding it as
        /// "dbconf".
        /// </summary>
        private string dbconfPath = System.IO.Path.GetFullPath(Constant.PathXml);
        /// <summary>
        /// Resolved against the current working directory when the instance is created.
        /// </summary>
        private string doclayoutPath = System.IO.Path.GetFullPath("..//..//doclayout");
        private string userImagePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(Constant.PathImage, "user"));
        /// <summary>
        /// Replaced by the path that CreateDump returns, and deleted after the zip is saved.
        /// </summary>
        private string mysqlFile = "filler.sql";
        /// <summary>
        /// Dropbox folder used for upload, listing and download.
        /// </summary>
        private readonly string folderPath = "/Backup";

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="DropboxBackupManager"/>.
        /// </summary>
        public DropboxBackupManager()
        {
            // Fills config from stored settings once, so later changes to the stored settings are
            // not seen by this instance.
            provider.Get(config);
        }

        /// <summary>
        /// Verifica se o dia atual é o dia de fazer o backup de acordo com as configurações.
        /// </summary>
        public bool IsTimeToBackup
        {
            get
            {
                // Zero or a negative interval turns automatic backups off. For example, a last
                // backup at 10:00 with an interval of 3 days becomes due only after 10:00 three
                // days later.
                if (config.BackupEveryNDays > 0)
                {
                    return config.LastBackup.AddDays(config.BackupEveryNDays) < DateTime.Now;
                }

                return false;
            }
        }

        /// <summary>
        /// Verifica se o backup diário precisa de confirmação por parte do usuário.
        /// </summary>
        public bool NeedsBackupConfirmation
        {
            get
            {
                return config.AskForConfirmation;
            }
        }

        /// <summary>
        /// Time left until LastBackup plus the interval, or -1 when the interval is zero or
        /// negative. It goes negative once the backup is overdue. Example: due at 10:00 tomorrow
        /// and it is 10:00 today gives 86,400,000.
        /// </summary>
        public long MilisecondsUntilNextBackup
        {
            get
            {
                if (config.BackupEveryNDays > 0)
                {
                    return (long)(config.LastBackup.AddDays(config.BackupEveryNDays) - DateTime.Now).TotalMilliseconds;
                }

                return -1;
            }
        }

        /// <summary>
        /// Inicia um backup de todos os arquivos necessários na nuvem usando a API do DropBox.
        /// </summary>
        /// <returns>Retorna verdadeiro se o backup ocorreu com sucesso.</returns>
        public async System.Threading.Tasks.Task<bool> BackupAsync()
        {
            long zipProgress;
            try
            {
                // Preparando o Arquivo para Backup.
                string backupFile = "backupXD" + DateTime.Now.ToString("yyyyMMdd") + "_terminal" + IniFile.Terminal + ".zip";

                DropboxOperationArgs args = new DropboxOperationArgs();
                // Added files are read only when zip.Save runs, so each of them must still exist
                // at that point.
                using (ZipFile zip = new ZipFile())
                {
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    // When the GDPR backup password option is on, the entries are protected with
                    // that password.
                    if (GlobalVars.GDPR.UseBackupPassword)
                    {
                        zip.Password = GlobalVars.GDPR.BackupPassword;
                    }

                    zipProgress = 0;
                    // Percent = bytes done * 100 / total bytes, using integer division, so 512 of
                    // 2048 gives 25. It is raised only when it differs from the last value raised.
                    zip.SaveProgress += (sender, e) =>
                    {
                        // Events that carry no byte count are skipped, which also avoids a
                        // division by zero.
                        if (e.TotalBytesToTransfer == 0) return;
                        IncrementProgressArgs increment = new IncrementProgressArgs();
                        increment.Progress = (e.BytesTransferred * 100) / e.TotalBytesToTransfer;

                        if (increment.Progress != zipProgress)
                        {
                            this.OnSetCurrentProgress(this, increment);
                            zipProgress = increment.Progress;
                        }
                    };

                    if (this.config.BackupDatabase)
                    {
                        args = new DropboxOperationArgs();
                        args.OperationDescription = Language.Translate(40285);
                        this.OnSetCurrentOperation(this, args);
                        if (IniFile.DbType == (int)IniFile.DatabaseType.SQLite)
                        {
                            // Drops everything before the first "..//" and resolves the rest, e.g.
                            // "x..//data/" becomes the absolute form of "..//data/". The result
                            // stays in the field.
                            if (dbPath.Contains("..//"))
                            {
                                dbPath = System.IO.Path.GetFullPath(dbPath.Substring(dbPath.IndexOf("..//")));
                            }
                           
                            Console.WriteLine(dbPath);
                            // A DbName that contains a separator is taken as a full path and used
                            // as is.
                            if (IniFile.DbName.Contains(System.IO.Path.DirectorySeparatorChar.ToString()))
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
                            BackupUtilCLR Bclr = new BackupUtilCLR();
                            Bclr.CurrentProgress += Bclr_CurrentProgress;
                            Bclr.MaxProgress += Bclr_MaxProgress;
                            // Dump progress flows through Bclr_MaxProgress and
                            // Bclr_CurrentProgress. mysqlFile takes the returned dump path, which
                            // is later added to the zip and deleted.
                            mysqlFile = Bclr.CreateDump(IniFile.DbServer, 
                                                        IniFile.DbPort.ToString(), 
                                                        IniFile.DbUser,
                                                        IniFile.DbPassword,
                                                        IniFile.DbName);

                            // Polls every 5 seconds until the dump file is ready, blocking the
                            // current thread with no time limit.
                            while (!RalnoRa.Utils.Utils.IsFileReady(mysqlFile))
                            {
                                System.Threading.Thread.Sleep(5000);
                            }

                            zip.AddFile(mysqlFile);

                        }

                        args = new DropboxOperationArgs();
                        args.OperationDescription = Language.Translate(40286);
                        OnSetCurrentOperation(this, args);
                        // Cuts the file name off the settings path to get its folder.
                        var indx = dbconfPath.LastIndexOf(Path.DirectorySeparatorChar);
                        var confDir = dbconfPath.Substring(0, indx);
                        var directoryName = "dbconf";

                        if (System.IO.Directory.Exists(confDir))
                        {
                            // Adds the settings folder under "dbconf", leaving out file names that
                            // match the pattern.
                            zip.AddSelectedFiles("name != '*POS_COMBO_BOX_FUNCTION_BUTTON*'", confDir, directoryName);
                        }                        
                    }

                    if (this.config.BackupDocLayouts)
                    {
                        args = new DropboxOperationArgs();
                        args.OperationDescription = Language.Translate(40287);
                        OnSetCurrentOperation(this, args);
                        // Adds the layout folder recursively under its own last folder name,
                        // leaving out files under SAMPLES_Layouts subfolders.
                        zip.AddSelectedFiles("name != '" + doclayoutPath + Path.DirectorySeparatorChar + "SAMPLES_Layouts*" + Path.DirectorySeparatorChar + "*.*'", doclayoutPath, System.IO.Path.GetFileName(doclayoutPath), true);
                    }

                    if (this.config.BackupUserImages)
                    {
                        args = new DropboxOperationArgs();
                        args.OperationDescription = Language.Translate(40288);
                        OnSetCurrentOperation(this, args);
                        // User images are stored under images/user inside the zip.
                        zip.AddDirectory(userImagePath, Path.Combine("images", Path.GetFileName(userImagePath)));
                    }

                    args = new DropboxOperationArgs();
                    args.OperationDescription = Language.Translate(40289);
                    OnSetCurrentOperation(this, args);
                    // Every selected file is read and compressed here, and the SaveProgress
                    // handler above raises its percentages during this call.
                    zip.Save(backupFile);
                    // The dump is deleted only after Save, because the zip reads it during Save.
                    if (IniFile.DbType == (int)IniFile.DatabaseType.MySQL)
                    {
                        if (File.Exists(mysqlFile))
                        {
                            File.Delete(mysqlFile);
                        }
                    }

                    // A schedule record is written only when the database is part of the backup.
                    if (this.config.BackupDatabase)
                    {
                        if (GlobalVars.GlobalBackupSchedule == null)
                        {
                            GlobalVars.GlobalBackupSchedule = new BackupSchedule
                            {
                                BackupList = new List<DateTime>(),
                                RestoreList = new List<DateTime>(),
                                NextBackup = DateTime.Now
                            };
                        }
                        // The next date uses the terminal configuration's BackupSchedule days, a
                        // setting separate from config.BackupEveryNDays.
                        GlobalVars.GlobalBackupSchedule.NextBackup = DateTime.Now.AddDays(IniFile.TerminalConfiguration.BackupSchedule);
                        GlobalVars.GlobalBackupSchedule.BackupList.Add(DateTime.Now);
                        var backupSchedule = JsonConvert.SerializeObject(GlobalVars.GlobalBackupSchedule);

                        var backupDirectory = System.IO.Path.GetFullPath(".." + Path.DirectorySeparatorChar + ".." + Path.DirectorySeparatorChar + "backups");
                        // Uses the configured folder if it is set and exists. Otherwise it uses
                        // ../../backups, creating it when needed and saving it as the terminal's
                        // backup path so later runs pick it up.
                        if (!string.IsNullOrEmpty(IniFile.TerminalConfiguration.BackupPath) && Directory.Exists(IniFile.TerminalConfiguration.BackupPath))
                        {
                            backupDirectory = IniFile.TerminalConfiguration.BackupPath;
                        }
                        else
                        {
                            if (!Directory.Exists(backupDirectory))
                            {
                                Directory.CreateDirectory(backupDirectory);
                            }

                            IniFile.TerminalConfiguration.BackupPath = backupDirectory;
                            TerminalProvider terminalProvider = new TerminalProvider();
                            terminalProvider.Save(IniFile.TerminalConfiguration, false);
                        }

                        // Overwrites BackupSettings.json with the whole schedule, including every
                        // backup time added so far in this process.
                        using (StreamWriter file = new StreamWriter(backupDirectory + Path.DirectorySeparatorChar + "BackupSettings.json", false))
                        {
                            file.Write(backupSchedule);
                        }
                    }
                }
                args = new DropboxOperationArgs();
                args.OperationDescription = Language.Translate(40290);
                OnSetCurrentOperation(this, args);
                // UploadToDropboxAsync also deletes the local zip once the upload call returns.
                if (await UploadToDropboxAsync(backupFile))
                {
                    args = new DropboxOperationArgs();
                    args.OperationDescription = Language.Translate(40291);
                    OnSetCurrentOperation(this, args);
                    // update the last backup date and persist
                    config.LastBackup = DateTime.Now;
                    // Saved only on a successful upload; a failed upload leaves IsTimeToBackup
                    // true, so the next check tries again.
                    this.provider.Save(config);
                    return true;
                }
            }
            catch (Exception ex) 
            { 
                // Any exception ends the backup with false, and a zip created before the failure
                // stays in the current directory.
                Log.Write(ex); 
            }

            return false;
        }

        /// <summary>
        /// Raising is skipped when nobody is subscribed.
        /// </summary>
        private void OnSetCurrentProgress(object sender, IncrementProgressArgs args)
        {
            if(this.CurrentProgress != null)
            {
                this.CurrentProgress(sender, args);
            }
        }

        private void OnSetCurrentOperation(object sender, DropboxOperationArgs args)
        {
            if (this.CurrentOperation != null)
            {
                this.CurrentOperation(sender, args);
            }
        }

        /// <summary>
        /// Downloads the named file from the backup folder into the current directory and runs the
        /// restore utility on it. It returns the utility's result, or false on any exception, and
        /// the local copy is deleted afterwards in every case.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> RestoreAsync(string filename)
        {
            DropboxOperationArgs args = new DropboxOperationArgs();
            try
            {
                args = new DropboxOperationArgs();
                args.OperationDescription = Language.Translate(40292);
                OnSetCurrentOperation(this, args);
                DropboxManager dropboxManager = new DropboxManager();
                dropboxManager.InitializeClient();
                Stream stream = await dropboxManager.GetFileStreamAsync(folderPath, filename);
                stream.Position = 0;
                // The downloaded stream is copied in 16345-byte chunks until Read returns 0.
                byte[] buffer = new byte[16345];
                // Only the file name part is used, so the copy lands in the current directory.
                using (FileStream fileStream = new FileStream(System.IO.Path.GetFileName(filename), FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    int i;
                    while ((i = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fileStream.Write(buffer, 0, i);
                    }
                }

                args = new DropboxOperationArgs();
                args.OperationDescription = Language.Translate(40293);
                OnSetCurrentOperation(this, args);
                BackupUtilCLR RestoreUtil = new BackupUtilCLR();
                RestoreUtil.CurrentProgress += RestoreUtil_CurrentProgress;
                RestoreUtil.MaxProgress += RestoreUtil_MaxProgress;
                RestoreUtil.RestoreCompleted += RestoreUtil_RestoreCompleted;
                // The detailed outcome arrives separately through RestoreUtil_RestoreCompleted,
                // which only logs or announces it.
                return RestoreUtil.StartRestoreInForeground(filename);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                args = new DropboxOperationArgs();
                args.OperationDescription = Language.Translate(40295);
                OnSetCurrentOperation(this, args);
                return false;
            }
            finally
            {
                // Runs on success and on failure alike.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
            }
        }

        /// <summary>
        /// Two failure codes get their own localized log message and any other failure gets a
        /// generic one; success announces the completion text.
        /// </summary>
        private void RestoreUtil_RestoreCompleted(object sender, BackupUtilCLR.ReturnCodeArgs e)
        {
            if (e.Code != BackupUtilCLR.BackupCompletedStatus.Success)
            {
                if (e.Code == BackupUtilCLR.BackupCompletedStatus.DatabaseMismatch)
                {
                    Log.Write(Language.Translate(39186));
                    return;
                }
                if (e.Code == BackupUtilCLR.BackupCompletedStatus.OfflineRestoreNotAllowed)
                {
                    Log.Write(Language.Translate(40145));
                    return;
                }

                Log.Write(Language.Translate(10109));
            }
            else
            {
                var args = new DropboxOperationArgs();
                args.OperationDescription = Language.Translate(40291);
                OnSetCurrentOperation(this, args);
            }

        }

        private void RestoreUtil_MaxProgress(object sender, BackupUtilCLR.SetMaxProgressArgs e)
        {
            // Non-positive counts are ignored and the previous maximum is kept.
            if (e.Count > 0)
            {
                this.maxRestoreProgress = e.Count;
            }
        }

        private void RestoreUtil_CurrentProgress(object sender, BackupUtilCLR.IncrementProgressArgs e)
        {
            if (this.maxRestoreProgress > 0)
            {
                IncrementProgressArgs args = new IncrementProgressArgs();
                // Example: 30 of 120 items gives 25. Every update is raised here, with no
                // filtering of repeated values.
                args.Progress = (e.Progress * 100) / this.maxRestoreProgress;
                this.OnSetCurrentProgress(this, args);
            }
        }

        private void Bclr_MaxProgress(object sender, BackupUtilCLR.SetMaxProgressArgs e)
        {
            if (e.Count > 0)
            {
                this.maxBackupProgress = e.Count;
            }
        }

        private void Bclr_CurrentProgress(object sender, BackupUtilCLR.IncrementProgressArgs e)
        {
            if (this.maxBackupProgress > 0)
            {
                IncrementProgressArgs args = new IncrementProgressArgs();
                args.Progress = (e.Progress * 100) / this.maxBackupProgress;
                // Repeated percentages are dropped; backupProgress keeps its value between backups
                // on the same instance.
                if(args.Progress != backupProgress)
                {
                    this.OnSetCurrentProgress(this, args);
                    backupProgress = args.Progress;
                }
            }
        }

        /// <summary>
        /// Returns the file names in the backup folder, or null on failure rather than an empty
        /// list, so callers must check for null.
        /// </summary>
        public async System.Threading.Tasks.Task<List<string>> ListBackupsAsync()
        {
            List<string> result = null;
            try
            {
                DropboxManager dropboxManager = new DropboxManager();
                dropboxManager.InitializeClient();
                result = await dropboxManager.ListFilesAsync(folderPath);

            }
            catch (Exception ex) 
            { 
                Log.Write(ex); 
            }

            return result;
        }

        /// <summary>
        /// Returns true only when UploadFileAsync reports success, and false when it reports
        /// failure or any step throws.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> UploadToDropboxAsync(string path)
        {
            bool result = false;
            try
            {
                DropboxManager manager = new DropboxManager();
                manager.CurrentProgress += Manager_CurrentProgress;
                manager.InitializeClient();
                // Makes sure the backup folder exists before uploading into it.
                await manager.CreateFolderAsync(folderPath);
                using (FileStream fs = File.OpenRead(path))
                {
                    result = await manager.UploadFileAsync(folderPath, Path.GetFileName(path), fs);
                }

                // The local zip is deleted whenever the upload call returns, even when it returns
                // false; after an exception it is kept.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }

            return result;
        }

        /// <summary>
        /// Passes the upload percentage on unchanged, with this backup manager as the sender.
        /// </summary>
        private void Manager_CurrentProgress(object sender, IncrementProgressArgs e)
        {
            IncrementProgressArgs args = new IncrementProgressArgs();
            args.Progress = e.Progress;
            OnSetCurrentProgress(this, args);
        }

        /// <summary>
        /// Does nothing without a Dropbox connection. When a backup is due it asks for confirmation
        /// if configured and starts BackupAsync in the background; when one is scheduled for later,
        /// it arms a timer that calls this method again.
        /// </summary>
        public static void CheckAndBackupToDropbox(System.Func<bool> confirmationWindow)
        {
            try
            {
                DropboxManager dropboxManager = new DropboxManager();
                if (!dropboxManager.IsConnectedToDropbox)
                {
                    return;
                }

                DropboxBackupManager backupManager = new DropboxBackupManager();
                backupManager.CurrentProgress += Console_CurrentProgress;
                backupManager.CurrentOperation += Log_CurrentOperation;
                if (backupManager.IsTimeToBackup)
                {
                    bool shouldBackup = true;
                    if (backupManager.NeedsBackupConfirmation)
                    {
                        // A false answer skips this backup, and no timer is armed on this path.
                        shouldBackup = confirmationWindow.Invoke();
                    }
                    if (shouldBackup)
                    {
                        // With an async lambda, StartNew's task finishes at the first await, so
                        // this method returns without waiting; the log handlers are detached once
                        // the backup ends.
                        System.Threading.Tasks.Task.Factory.StartNew(async () =>
                        {
                            await backupManager.BackupAsync();
                            backupManager.CurrentProgress -= Console_CurrentProgress;
                            backupManager.CurrentOperation -= Log_CurrentOperation;
                        }).ConfigureAwait(false);
                    }
                }
                else if (backupManager.MilisecondsUntilNextBackup != -1)
                {
                    // One-shot timer (period Infinite) that repeats the whole check at the due
                    // time. Nothing is armed when backups are off (-1).
                    backupTimer = new System.Threading.Timer((x) =>
                    {
                        CheckAndBackupToDropbox(confirmationWindow);
                    }, null, backupManager.MilisecondsUntilNextBackup, System.Threading.Timeout.Infinite);
                }
            }
            catch (System.IO.FileLoadException ex)
            {
                Log.Write(ex);
                // On Windows an extra hint about updating the .NET Framework is logged.
                if (Platform.IsWindows)
                {
                    Log.Write("Please update your .NET Framework version to the latest available to your operating system. Usually you can find this marked as an Important Windows Update.");
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Logs each step text with a "Dropbox - " prefix.
        /// </summary>
        private static void Log_CurrentOperation(object sender, DropboxOperationArgs e)
        {
            Log.Write("Dropbox - " + e.OperationDescription);
        }

        /// <summary>
        /// Writes each percentage to the console.
        /// </summary>
        private static void Console_CurrentProgress(object sender, IncrementProgressArgs e)
        {
            Console.WriteLine("Progress {0}%", e.Progress);
        }
    }
}
