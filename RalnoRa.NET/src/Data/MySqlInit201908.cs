/*
 * Defines the schema step tied to DbScriptRunFromVersion.Version201908, which registers two new
 * columns on the items table and builds the SQL that creates the itemstaxesbrasil table. The
 * constructor hands the data access object and the version to the base class.
 * GetColumnCreationDictionary passes the column definitions to AddDatabaseColumn and returns the
 * inherited dictionary. GetExecuteCommands supplies the table script, and there are no
 * post-execute statements.
 */
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class MySqlInit201908 : DatabaseInitializerBase
    {
        public MySqlInit201908( MySqlDA db )
            : base( db, DbScriptRunFromVersion.Version201908 )
        {

        }
        /// <summary>
        /// AddDatabaseColumn is called each time this method runs, so a second call passes the same
        /// two definitions again. The returned dictionary is the inherited
        /// ColumnCreationDictionary.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn( new DbBool( "items", "IsFavorite", false, "0" ) );
            AddDatabaseColumn( new DbVarchar( "items", "ItemGuid", 50, false, "''" ) );
            return ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            string executeCommands = string.Empty;

            // IF NOT EXISTS lets the script run against a database that already has the table
            // without failing. ItemKeyId is the primary key, so each key holds one tax row, and
            // every DECIMAL(18,6) rate keeps six decimal places.
            executeCommands +=
            @"CREATE TABLE IF NOT EXISTS `itemstaxesbrasil` (
                              `ItemKeyId` VARCHAR(25) NOT NULL ,
                              `Cfop` INT(11) NOT NULL,
                              `NcmCode` INT(11) NOT NULL,
                              `NcmRegion` INT(11) NOT NULL,
                              `CestCode` INT(11) NOT NULL,
                              `IcmsCode` INT(11) NOT NULL,
                              `IcmsTax` DECIMAL(18,6) NOT NULL,
                              `PisInCode` INT(11) NOT NULL,
                              `PisInTax` DECIMAL(18,6) NOT NULL,
                              `PisOutCode` INT(11) NOT NULL,
                              `PisOutTax` DECIMAL(18,6) NOT NULL,
                              `CofinsInCode` INT(11) NOT NULL,
                              `CofinsInTax` DECIMAL(18,6) NOT NULL,
                              `CofinsOutCode` INT(11) NOT NULL,
                              `CofinsOutTax` DECIMAL(18,6) NOT NULL,
                              `IpiCode` INT(11) NOT NULL,
                              `IpiTax` DECIMAL(18,6) NOT NULL,
                              `FcpTax` DECIMAL(18,6) NOT NULL,
                              `FcpSTTax` DECIMAL(18,6) NOT NULL,
                              `RedBCTax` DECIMAL(18,6) NOT NULL,
                              `MVASTTax` DECIMAL(18,6) NOT NULL,
                              `RedBCSTTax` DECIMAL(18,6) NOT NULL,
                              `ICMSSTTax` DECIMAL(18,6) NOT NULL,
                              `DifTax` DECIMAL(18,6) NOT NULL,
                              `CredSNTax` DECIMAL(18,6) NOT NULL,
                            PRIMARY KEY (ItemKeyId)
                        )
                        CHARACTER SET utf8 COLLATE utf8_general_ci;";

            return executeCommands;
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
