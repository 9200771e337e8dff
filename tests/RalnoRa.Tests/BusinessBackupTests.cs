using System.IO;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Backup (J33): the database dump BackupUtilCLR writes before zipping, of the program's own
    /// schema made the current database by the widgets' fixture.
    /// </summary>
    [Collection("Widgets")]
    public class BusinessBackupTests
    {
        [Fact]
        public void DumpHoldsTheTablesAndLeavesOutTheExcludedOnes()
        {
            var previous = IniFile.TerminalConfiguration;
            IniFile.TerminalConfiguration = new TerminalBE { TerminalMisc = new TerminalMiscConfig() };
            string file = new BackupUtilCLR().CreateDump(IniFile.DbServer, IniFile.DbPort.ToString(), IniFile.DbUser, IniFile.DbPassword, IniFile.DbName);
            try
            {
                string dump = File.ReadAllText(file).ToLowerInvariant();
                Assert.Contains("create table if not exists `documentsheaders`", dump);
                Assert.DoesNotContain("create table if not exists `updatefile`", dump);
                Assert.False(BackupUtilCLR.BackupInProgress);
            }
            finally
            {
                IniFile.TerminalConfiguration = previous;
                File.Delete(file);
            }
        }
    }
}
