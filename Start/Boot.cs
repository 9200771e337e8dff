using System;
using RalnoRa.Data;
using RalnoRa.Exceptions;
using RalnoRa.Utils;

namespace RalnoRa.Start
{
    public static partial class Program
    {
        /// <summary>Creates or upgrades the structure and base data (splash messages go to the console).</summary>
        private static void InitializeDatabase()
        {
            try
            {
                Db.CurrentDatabase.Connection().InitializeDatabase(new ConsoleLogicUI());
            }
            catch (MySqlServerNotRecommendedVersion ex)
            {
                // A warning the screens showed once before going on.
                Console.WriteLine("Warning: " + ex.Message);
                GlobalVars.GlobalShownMySqlVersionCheck = true;
                Db.CurrentDatabase.Connection().InitializeDatabase(new ConsoleLogicUI());
            }
        }

        /// <summary>
        /// The terminal of xd.ini must exist in the database (TerminalException otherwise); then the
        /// configuration caches fill.
        /// </summary>
        private static void LoadTerminal()
        {
            IniFile.TerminalConfiguration = new TerminalProvider().Get(IniFile.Terminal);
            GlobalVars.LoadTerminalConfig();
            // The configuration row and the lists the documents need.
            GlobalVars.LoadCurrency();
            GlobalVars.LoadTaxes();
            GlobalVars.LoadWarehouses();
            GlobalVars.LoadListPaymentTypes();
            GlobalVars.LoadListXConfigDocumentsTypes();
            GlobalVars.LoadListXConfigDocumentsSeries();
        }

        private static void PrintDatabaseStatus()
        {
            int updateScript = -1;
            decimal version = new XConfigProvider().GetVersion(IniFile.ConfigID, ref updateScript);
            Console.WriteLine("Database: " + IniFile.DbName + " version " + version + ", update script " + updateScript);
            Console.WriteLine("Terminal: " + IniFile.Terminal + " " + (IniFile.TerminalConfiguration != null ? IniFile.TerminalConfiguration.Description : ""));
        }
    }
}
