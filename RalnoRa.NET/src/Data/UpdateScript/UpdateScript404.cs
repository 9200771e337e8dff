/*
 * Widens the Flag column of terminalsync to MEDIUMTEXT on MySQL for version 404, inside a
 * transaction. A failure is rolled back and rethrown to the caller.
 */
using RalnoRa.Utils;
using System;

namespace RalnoRa.Data.UpdateScript
{
    class UpdateScript404 : IUpdateScript
    {
        #region Variables
        #endregion

        #region Properties
        public int Version => 404;
        private string AlterTableTerminalSyncMySQL
        {
            get
            {
                return @"
                                        ALTER TABLE terminalsync 
                                        MODIFY COLUMN Flag MEDIUMTEXT;";
            }
        }
        #endregion

        #region Methods
        public void ExecuteMySQL(MySqlDA mySqlDA)
        {
            try
            {
                mySqlDA.StartTransaction();
                mySqlDA.ExecuteCommand(AlterTableTerminalSyncMySQL);                
                mySqlDA.CommitTransaction();
            }
            catch (Exception)
            {
                mySqlDA.RollbackTransaction();
                throw;
            }
        }
        /// <summary>
        /// Left empty, so SQLite databases receive no change at this version.
        /// </summary>
        public void ExecuteSQLite(SqliteDA sqliteDA)
        {
        }
        #endregion

    }
}
