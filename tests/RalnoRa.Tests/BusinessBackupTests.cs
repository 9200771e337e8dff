/*
 * Exercises BackupUtilCLR against the database the Widgets collection has made current. One test
 * writes a plain dump and checks which tables it holds. The other moves the backup folder and ini
 * file to a temp folder and switches to a MySQL user with a password and to an archive with its
 * own password. It then backs up, deletes a row and restores it, and shows that a restore with the
 * wrong archive password throws and leaves the row in place. Each test swaps global settings and
 * puts them back in finally.
 */
using System;
using System.IO;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Backup: the database dump BackupUtilCLR writes before zipping, and the restore of its
    /// archive, of the program's own schema made the current database by the widgets' fixture.
    /// </summary>
    [Collection("Widgets")]
    public class BusinessBackupTests
    {
        [Fact]
        public void DumpHoldsTheTablesAndLeavesOutTheExcludedOnes()
        {
            var previous = IniFile.TerminalConfiguration;
            // CreateDump reads TerminalConfiguration, and a bare one with default misc settings is
            // enough here; the previous configuration is put back in finally.
            IniFile.TerminalConfiguration = new TerminalBE { TerminalMisc = new TerminalMiscConfig() };
            string file = new BackupUtilCLR().CreateDump(IniFile.DbServer, IniFile.DbPort.ToString(), IniFile.DbUser, IniFile.DbPassword, IniFile.DbName);
            try
            {
                string dump = File.ReadAllText(file).ToLowerInvariant();
                // The dump text is lowercased first, so table names match whatever case the dump
                // uses.
                Assert.Contains("create table if not exists `documentsheaders`", dump);
                Assert.DoesNotContain("create table if not exists `updatefile`", dump);
                // The in-progress flag is down again once CreateDump has returned.
                Assert.False(BackupUtilCLR.BackupInProgress);
            }
            finally
            {
                IniFile.TerminalConfiguration = previous;
                File.Delete(file);
            }
        }

        [Fact]
        public void PasswordProtectedMysqldumpBackupRestoresAndAFailedRestoreKeepsTheDatabase()
        {
            // the settings of a shop whose database user has a password and whose backups have one
            var previous = IniFile.TerminalConfiguration;
            // These values are saved so finally can restore the ini path and the database
            // credentials the fixture uses.
            string previousIni = Constant.IniFile, previousUser = IniFile.DbUser, previousPassword = IniFile.DbPassword;
            string folder = Path.Combine(Path.GetTempPath(), "t_backup_" + Guid.NewGuid().ToString("N").Substring(0, 10));
            Directory.CreateDirectory(folder);
            IniFile.TerminalConfiguration = new TerminalBE { TerminalMisc = new TerminalMiscConfig(), BackupPath = folder };
            // The ini file is moved into the temp folder, so anything the backup and restore write
            // to it stays out of the usual one.
            Constant.IniFile = Path.Combine(folder, "xd.ini");
            // Creates a database user whose password contains a space, so the dump and the restore
            // have to pass such a password through.
            Db.CurrentDatabase.ExecuteCommand("create user if not exists 't_backup'@'127.0.0.1' identified by 'shop pass';");
            Db.CurrentDatabase.ExecuteCommand("grant all on *.* to 't_backup'@'127.0.0.1';");
            IniFile.DbUser = "t_backup";
            IniFile.DbPassword = "shop pass";
            IniFile.BackupWithMySQLDump = true;
            var previousGdpr = GlobalVars.GDPR;
            // The archive gets a password of its own, separate from the database user's.
            GlobalVars.GDPR = new GDPRSettings { UseBackupPassword = true, BackupPassword = "zip pass" };
            var queries = new CrmQueryProvider(Db.CurrentDatabase);
            var query = new CrmQuery { Id = queries.GetNextFreeCRMQueryId(), UserId = 1, Type = CrmQuery.QueryType.Crm, Description = "Backed up", Query = "select 1" };
            try
            {
                Assert.True(queries.Save(query, true));
                // The backup is taken while the query row exists; the row is deleted next so the
                // restore has something to bring back.
                string zip = new BackupUtilCLR().StartBackupInForeground(folder);
                Assert.True(queries.Delete(query));

                Assert.True(new BackupUtilCLR().StartRestoreInForeground(zip));
                Assert.Equal("Backed up", new CrmQueryProvider(Db.CurrentDatabase).Get(query.Id).Description);

                // a restore that cannot read the archive leaves the database as it was
                GlobalVars.GDPR.BackupPassword = "another pass";
                // With a different archive password the restore throws, and the next check shows
                // the row from the first restore is still there.
                Assert.ThrowsAny<Exception>(() => new BackupUtilCLR().StartRestoreInForeground(zip));
                Assert.Equal("Backed up", new CrmQueryProvider(Db.CurrentDatabase).Get(query.Id).Description);
            }
            finally
            {
                // The row is deleted again whatever the outcome, so the shared database is left
                // without it.
                queries.Delete(query);
                GlobalVars.GDPR = previousGdpr;
                IniFile.BackupWithMySQLDump = false;
                IniFile.DbUser = previousUser;
                IniFile.DbPassword = previousPassword;
                Db.CurrentDatabase.ExecuteCommand("drop user if exists 't_backup'@'127.0.0.1';");
                // a restore asks the next start to check the database
                IniFile.CheckDatabase = IniFile.VerifyDatabase = "OFF";
                Constant.IniFile = previousIni;
                IniFile.TerminalConfiguration = previous;
                Directory.Delete(folder, true);
            }
        }
    }
}
