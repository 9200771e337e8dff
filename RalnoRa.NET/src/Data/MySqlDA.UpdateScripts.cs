using System;
using System.Data;
using MySqlConnector;
using RalnoRa.Data.UpdateScript;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class MySqlDA
    {
        /// <summary>
        /// Applies every script newer than configVersion (XConfig.UpdateScript), in list order, and
        /// records each version in XConfig as soon as its script succeeds, so a later run resumes
        /// after the last script that completed. The first failure stops the loop; a critical
        /// failure is rethrown on the critical run.
        /// </summary>
        public void RunUpdateScripts(ref int configVersion, bool isCriticalRun)
        {
            foreach (var script in UpdateScripts.Scripts)
            {
                try
                {
                    if (configVersion < script.Version)
                    {
                        script.ExecuteMySQL(this);
                        IDbDataParameter[] parameters = {
                            new MySqlParameter("@p_number", script.Version),
                            new MySqlParameter("@p_id", IniFile.ConfigID)
                        };
                        ExecuteCommand("update xconfig set updatescript = @p_number where id = @p_id;", parameters);
                        configVersion = script.Version;
                    }
                }
                catch (CriticalUpdateScriptException)
                {
                    if (isCriticalRun)
                    {
                        throw;
                    }
                    break;
                }
                catch (Exception ex)
                {
                    Log.Write($"MySQL update script {script.Version} didn't complete");
                    Log.Write(ex);
                    break;
                }
            }
        }
    }
}
