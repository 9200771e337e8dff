/*
 * Schema step for Version201840. It adds MovementType to CheckingAccountCustomers, and PortNumber,
 * MunicipalCode and DocumentType to Entities. Both SQL methods return empty strings.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201840 : DatabaseInitializerBase
    {
        public MySqlInit201840(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201840) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbInt("CheckingAccountCustomers", "MovementType", false, "0"));
            AddDatabaseColumn(new DbVarchar("Entities", "PortNumber", 60, true, null));
            AddDatabaseColumn(new DbInt("Entities", "MunicipalCode", false, "0"));
            // DocumentType passes "-1" as its last argument, where the other int columns in this
            // step pass "0".
            AddDatabaseColumn(new DbInt("Entities", "DocumentType", false, "-1"));

            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            return string.Empty;
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }

    }
}
