/*
 * Schema step for Version201846. It adds DiscountType and PriceLine to PromoObject, and adds three
 * validation columns plus a RelatedGuid index to mbreferences. Both SQL methods return empty
 * strings.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201846 : DatabaseInitializerBase
    {
        public MySqlInit201846(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201846) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbInt("PromoObject", "DiscountType", false, "0"));
            AddDatabaseColumn(new DbInt("PromoObject", "PriceLine", false, "0"));

            AddDatabaseColumn(new DbVarchar("mbreferences", "ValidationMotive", 255, true, null));
            AddDatabaseColumn(new DbDateTime("mbreferences", "ValidationDate", true, ""));
            AddDatabaseColumn(new DbInt("mbreferences", "ValidationUserId", false, "0"));

            // Here the index is queued through AddDatabaseTableInstruction rather than by a direct
            // ColumnCreationDictionary.Add. The IndexExists check stops a rerun from adding it
            // twice. The RelatedGuid column it covers comes from the 201831 step.
            if (!Database.IndexExists("mbreferences", "RelatedGuidIndex"))
                AddDatabaseTableInstruction("mbreferences", "ADD INDEX RelatedGuidIndex (RelatedGuid ASC);");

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
