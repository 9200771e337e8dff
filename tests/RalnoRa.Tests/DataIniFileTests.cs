/*
 * Loads a settings file into the static IniFile members and saves it back, checking that unknown
 * keys survive the save. The shared collection keeps it apart from other tests that change
 * Constant.IniFile.
 */
using System.IO;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    [Collection("IniFile")]
    public class DataIniFileTests
    {
        [Fact]
        public void LoadsSettingsAndSaveKeepsUnknownKeys()
        {
            string path = Path.Combine(Path.GetTempPath(), "xd-" + System.Guid.NewGuid().ToString("N") + ".ini");
            string previous = Constant.IniFile;
            // Keys in mixed case and one with spaces around the equals sign must all be read.
            // Terminal=x is not a number.
            File.WriteAllLines(path, new[] {
                "[Database]", "; comment", "dbtype=2", "DbPort = 33306", "DbName=shop.db", "CheckDatabase=ON",
                "IgnoreMySQLVersionCheck=on", "Terminal=x", "SomethingElse=kept"
            });
            try
            {
                Constant.IniFile = path;
                // Set before Load so the assertion can show that an unparsable Terminal leaves 3
                // in place.
                IniFile.Terminal = 3;
                IniFile.Load();
                Assert.Equal((int)IniFile.DatabaseType.SQLite, IniFile.DbType);
                Assert.Equal(33306, IniFile.DbPort);
                Assert.Equal("shop.db", IniFile.DbName);
                Assert.Equal("ON", IniFile.CheckDatabase);
                Assert.True(IniFile.IgnoreMySQLVersionCheck);
                Assert.Equal(3, IniFile.Terminal); // a bad value keeps the previous one

                IniFile.CheckDatabase = "OFF";
                IniFile.Save();
                string saved = File.ReadAllText(path);
                Assert.Contains("CheckDatabase=OFF", saved);
                Assert.Contains("SomethingElse=kept", saved);
            }
            finally
            {
                // The statics are reset to fixed values, not to the ones seen before the test.
                Constant.IniFile = previous;
                IniFile.DbType = 1;
                IniFile.DbPort = 3306;
                IniFile.DbName = "xd";
                IniFile.CheckDatabase = "OFF";
                IniFile.IgnoreMySQLVersionCheck = false;
                IniFile.Terminal = 1;
                File.Delete(path);
            }
        }
    }
}
