/*
 * Defines the schema upgrade step for version 202013 over a MySqlDA connection, with three
 * overrides that supply its work to DatabaseInitializerBase. GetColumnCreationDictionary queues
 * nullable datetime and varchar column additions through AddDatabaseColumn and returns the
 * inherited ColumnCreationDictionary. GetExecuteCommands returns raw SQL that rebuilds CloudSync
 * and adds cloudsyncdeleted. GetPostExecuteCommands returns an empty string, so this step has no
 * follow-up SQL.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    /// <summary>
    /// Upgrade step that adds sync stamps to many tables and rebuilds the cloud sync table.
    /// </summary>
    public class MySqlInit202013 : DatabaseInitializerBase
    {
        /// <summary>
        /// The only step-specific data here is the version marker passed to the base,
        /// Version202013, which ties this step to that schema version.
        /// </summary>
        public MySqlInit202013( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version202013 )
        {
        }

        /// <summary>
        /// Each AddDatabaseColumn call adds an entry to the inherited ColumnCreationDictionary, and
        /// the method returns that dictionary once all the columns below have been queued.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // All stamps are nullable, so existing rows read as never synced until a sync sets
            // them.
            AddDatabaseColumn( new DbDateTime( "PriceTables", "SyncStamp", true ) );
            // PriceTables gets both SyncStamp and CloudSyncStamp, as Xconfigtaxestypes does
            // further down, while the other tables here get only CloudSyncStamp.
            AddDatabaseColumn( new DbDateTime( "PriceTables", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Itemsgroups", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Items", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Users", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Entities", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Docbodyscanceled", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Docheaderscanceled", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Documentsbodys", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Documentsheaders", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Employeechecking", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Xconfig", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Xconfigdocumentsseries", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Xconfigdocumentstypes", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Xconfigsalezonesareaobjects", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Xconfigtaxes", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Xconfigterminals", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Xconfigtaxestypes", "SyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Xconfigtaxestypes", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Xconfigpaymenttypes", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Config", "CloudSyncStamp", true ) );
            AddDatabaseColumn( new DbDateTime( "Xconfigcurrency", "CloudSyncStamp", true ) );

            // Users.Guid has a width of 50, the same as the Guid key of cloudsyncdeleted, so a
            // full-length user Guid fits that key.
            AddDatabaseColumn( new DbVarchar( "Users", "Guid", 50, true ) );
            AddDatabaseColumn( new DbVarchar( "DeliveryStatus", "Type", 255, true ) );

            return ColumnCreationDictionary;
        }

        /// <summary>
        /// Builds a single string that holds the SQL statements, each ending in a semicolon, in the
        /// order they are written.
        /// </summary>
        public override string GetExecuteCommands()
        {
            // The drop discards all existing sync rows; the new key on EntityType alone keeps one
            // row per entity type. IF NOT EXISTS does not matter after the drop.
            string executeCommands = 
                @"DROP TABLE IF EXISTS CloudSync;
                         CREATE TABLE IF NOT EXISTS CloudSync (
                            SyncDate            DATETIME        NOT NULL,
                            EntityType          VARCHAR(50)     NOT NULL    DEFAULT '',
                            ExclusiveTerminal   INT             NOT NULL    DEFAULT 0,
                            ExpiryDate          DATETIME        NULL,
                            PRIMARY KEY(EntityType)); ";

            // Stores the content of deleted entities keyed by Guid, so one deletion is kept per
            // Guid.
            executeCommands +=
                @"
                    CREATE TABLE IF NOT EXISTS cloudsyncdeleted (
                      Guid varchar(50) NOT NULL,
                      EntityType varchar(40) NOT NULL DEFAULT '',
                      Content longtext NOT NULL,
                      ExclusiveTerminal int(11) NOT NULL DEFAULT '0',
                      ExpiryDate datetime DEFAULT NULL,
                      PRIMARY KEY (Guid)
                    );";

            // cloudsyncdeleted is created only if missing and is not dropped first, so its rows
            // survive a rerun. Its EntityType allows 40 characters, while CloudSync allows 50.
            return executeCommands;
        }

        public override string GetPostExecuteCommands()
        {
            // Returns an empty string because nothing needs to run after the commands above.
            string postExecCommands = string.Empty;

            return postExecCommands;
        }
    }
}
