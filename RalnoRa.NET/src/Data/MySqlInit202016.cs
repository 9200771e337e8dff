/*
 * Registers a Serie column on MBReferences and a CloudSyncStamp column on tmpdocumentstables, then
 * creates the itemdescription and OnlineOrdersLog tables for DbScriptRunFromVersion.Version202016.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit202016 : DatabaseInitializerBase
    {
        public MySqlInit202016( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version202016 )
        {
        }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn( new DbBool( "MBReferences", "Serie", false, "0" ) );
            // CloudSyncStamp is registered without a default argument.
            AddDatabaseColumn( new DbDateTime( "tmpdocumentstables", "CloudSyncStamp", true ) );
            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string executeCommands = string.Empty;

            // The key (KeyId, IsoCode) allows one title and description per item per two-character
            // code. The 202017 step later adds Type to this key.
            executeCommands += @"CREATE TABLE IF NOT EXISTS itemdescription (
                          KeyId varchar(25) NOT NULL,
                          IsoCode varchar(2) NOT NULL,
                          Title varchar(200) DEFAULT NULL,
                          Description text,
                          PRIMARY KEY (KeyId,IsoCode)
                        );";

            // One log row per order per delivery extender. The three timestamp columns start at a
            // fixed default date when an insert omits them, while OrderDetails must always be
            // supplied.
            executeCommands += @"CREATE TABLE IF NOT EXISTS OnlineOrdersLog
                        (
                           OrderId              VARCHAR(50) NOT NULL,
                           DeliveryExtenderId   VARCHAR(50) NOT NULL,
                           OrderDetails         TEXT NOT NULL,
                           AcknowledgeData      DATETIME NOT NULL DEFAULT '1900-01-01',
                           AcceptDate           DATETIME NOT NULL DEFAULT '1900-01-01',
                           RejectDate           DATETIME NOT NULL DEFAULT '1900-01-01',
                           PRIMARY KEY (OrderId, DeliveryExtenderId)
                        );";

            return executeCommands;
        }

        public override string GetPostExecuteCommands()
        {
            string postCommands = string.Empty;

            return postCommands;
        }
    }
}
