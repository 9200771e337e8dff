/*
 * Migration step that queues two columns through the inherited AddDatabaseColumn and returns two
 * CREATE TABLE IF NOT EXISTS statements, one for item categories and one linking items to them. It
 * has no post-run commands. The constructor stores the database accessor and the Version201739
 * marker in the base properties.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201740 : DatabaseInitializerBase
    {
        public MySqlInit201740(MySqlDA db) 
            : base(db, DbScriptRunFromVersion.Version201739)
        {
        }

        /// <summary>
        /// Each call skips a column the database already has, so the returned dictionary holds only
        /// missing columns, keyed by lower-cased table name.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbVarchar("CustomerCovenantAgreements", "ExtraReference2", 50, true));
            AddDatabaseColumn(new DbBool("xconfigdocumentstypes", "IsAdvancement", false, ""));
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            return string.Empty +
                    @"CREATE TABLE IF NOT EXISTS ItemCategories
                        (
                            Id              INTEGER         NOT NULL PRIMARY KEY,
                            Description     VARCHAR(255)    NOT NULL
                        );" +
                    @"CREATE TABLE IF NOT EXISTS ItemCategoriesReference
                        (
                            ItemKeyId           VARCHAR(25),
                            ItemCategoriesId    INTEGER,
                            PRIMARY KEY (ItemKeyId, ItemCategoriesId)
                        ); ";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }
    }
}
