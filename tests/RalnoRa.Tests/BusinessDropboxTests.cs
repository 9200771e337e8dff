using System;
using System.IO;
using System.Threading;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Stubs.DropboxService;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// The Dropbox backup of the database the start made, against the Dropbox API stand-in on port 47450. The
    /// account's access token and the API's addresses are stored in the DropboxBackupConfig, as the sign-in leaves them.
    /// </summary>
    [Collection("IniFile")]
    public class BusinessDropboxTests : IClassFixture<StartedDatabase>, IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "t_dropbox_" + Guid.NewGuid().ToString("N").Substring(0, 10));
        private readonly string _previousIni = Constant.IniFile;
        private readonly string _previousBackupPath = IniFile.TerminalConfiguration.BackupPath;
        private readonly DropboxService _service;

        public BusinessDropboxTests()
        {
            _service = new DropboxService(Path.Combine(_folder, "account"), "token-1", 47450);
            _service.Start();
            // the backup writes its schedule, and the restore the settings, here
            IniFile.TerminalConfiguration.BackupPath = _folder;
            Constant.IniFile = Path.Combine(_folder, "xd.ini");
        }

        public void Dispose()
        {
            _service.Dispose();
            IniFile.TerminalConfiguration.BackupPath = _previousBackupPath;
            Constant.IniFile = _previousIni;
            // a restore asks the next start to check the database
            IniFile.CheckDatabase = IniFile.VerifyDatabase = "OFF";
            Directory.Delete(_folder, true);
        }

        private static void Connect(string token)
        {
            var config = new DropboxBackupConfig { AccessToken = token, BackupEveryNDays = 1, LastBackup = DateTime.Now.AddDays(-2) };
            config.ApiUrl = config.ContentUrl = "http://127.0.0.1:47450/2/";
            Assert.True(new ConfigProvider().Save(config));
        }

        [Fact]
        public void TheScheduledBackupReachesTheAccountAndARestoreBringsTheDataBack()
        {
            Connect("token-1");
            var queries = new CrmQueryProvider(Db.CurrentDatabase);
            var query = new CrmQuery { Id = queries.GetNextFreeCRMQueryId(), UserId = 1, Type = CrmQuery.QueryType.Crm, Description = "Backed up", Query = "select 1" };
            Assert.True(queries.Save(query, true));

            DropboxBackupManager.CheckAndBackupToDropbox(() => true);
            for (int i = 0; i < 120 && new DropboxBackupManager().IsTimeToBackup; i++)
                Thread.Sleep(500);
            Assert.False(new DropboxBackupManager().IsTimeToBackup);
            string uploaded = Path.GetFileName(Assert.Single(Directory.GetFiles(Path.Combine(_folder, "account", "Backup"))));
            Assert.StartsWith("backupXD", uploaded);

            Assert.True(queries.Delete(query));
            // restored as by a program started afresh, which has made no backup yet
            GlobalVars.GlobalBackupSchedule = null;
            var manager = new DropboxBackupManager();
            Assert.Equal(new[] { uploaded }, manager.ListBackupsAsync().Result);
            Assert.True(manager.RestoreAsync(uploaded).Result);
            Assert.Equal("Backed up", new CrmQueryProvider(Db.CurrentDatabase).Get(query.Id).Description);
            // the configuration comes back as it was dumped, before the backup was marked done
            Assert.True(new DropboxBackupManager().IsTimeToBackup);
        }

        [Fact]
        public void WithARefusedTokenNothingIsStoredAndTheBackupStaysDue()
        {
            Connect("token-2");
            var manager = new DropboxBackupManager();
            Assert.False(manager.BackupAsync().Result);
            File.Delete("backupXD" + DateTime.Now.ToString("yyyyMMdd") + "_terminal" + IniFile.Terminal + ".zip");
            Assert.True(new DropboxBackupManager().IsTimeToBackup);
            Assert.Null(manager.ListBackupsAsync().Result);
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(_folder, "account")));
        }
    }
}
