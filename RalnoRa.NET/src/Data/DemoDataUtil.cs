using System.IO;
using MySqlConnector;

namespace RalnoRa.Data
{
    /// <summary>
    /// Loads a demo's own data (the mysql.demo dump in the demo's folder under Constant.PathDemos)
    /// into the current database, over the standard data of a new database.
    /// </summary>
    public class DemoDataUtil
    {
        /// <summary>Runs the dump's statements on the current database; a missing dump loads nothing.</summary>
        public void RestoreMysqlDump(string path)
        {
            if (!File.Exists(path))
                return;

            using (MySqlCommand cmd = new MySqlCommand())
            {
                using (MySqlBackup mb = new MySqlBackup(cmd))
                {
                    cmd.Connection = (MySqlConnection)Db.CurrentDatabase.CurrentConnection();
                    mb.ImportFromFile(path);
                    if (mb.LastError != null) throw mb.LastError;
                }
            }
        }
    }
}
