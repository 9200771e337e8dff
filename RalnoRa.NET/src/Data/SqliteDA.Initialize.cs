using System;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class SqliteDA
    {
        private readonly object transactionLock = new object();

        /// <summary>
        /// Opens the database file and brings it up to date with the update scripts. The program
        /// has no SQLite schema creation, so the file must exist with its structure and its XConfig
        /// row; a missing file is refused.
        /// </summary>
        public void InitializeDatabase(ILogicUI logicUI, bool skipWindows)
        {
            Open();
            if (_flagNewDatabase)
            {
                Close();
                throw new InvalidOperationException("SQLite database " + _database + " does not exist: the program creates MySQL databases only, a SQLite database must be supplied with its structure.");
            }

            if (IniFile.VerifyDatabase.Trim().ToUpper() == "ON")
            {
                VerifyDatabase();
            }

            // The provider gets a handle of its own; Open sets the connection string its commands use.
            DbUniversal context = new DbUniversal(2, _userName, _password, _database, _server, _port, _extraOptions, "");
            context.Open();
            XConfigProvider xConfigProvider = new XConfigProvider(context);
            XConfigBE xconf = xConfigProvider.Get(IniFile.ConfigID);
            if (xconf != null)
            {
                RunUpdateScripts(xConfigProvider, xconf, false);
            }
        }
    }
}
