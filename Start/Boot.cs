using System;
using RalnoRa.Data;
using RalnoRa.Utils;

namespace RalnoRa.Start
{
    public static partial class Program
    {
        /// <summary>Creates or upgrades the structure and base data (splash messages go to the console).</summary>
        static partial void InitializeDatabase(ref bool done)
        {
            Db.CurrentDatabase.Connection().InitializeDatabase(new ConsoleLogicUI());
            done = true;
        }

        /// <summary>
        /// The terminal of xd.ini must exist in the database (TerminalException otherwise); then the
        /// configuration caches fill.
        /// </summary>
        static partial void LoadTerminal(ref bool done)
        {
            IniFile.TerminalConfiguration = new TerminalProvider().Get(IniFile.Terminal);
            GlobalVars.LoadTerminalConfig();
            done = true;
        }

        static partial void PrintDatabaseStatus(ref bool done)
        {
            int updateScript = -1;
            decimal version = new XConfigProvider().GetVersion(IniFile.ConfigID, ref updateScript);
            Console.WriteLine("Database: " + IniFile.DbName + " version " + version + ", update script " + updateScript);
            Console.WriteLine("Terminal: " + IniFile.Terminal + " " + (IniFile.TerminalConfiguration != null ? IniFile.TerminalConfiguration.Description : ""));
            done = true;
        }
    }
}
