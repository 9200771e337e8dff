/*
 * Schema step for Version201852 that adds five user-notification columns to ServiceOrderStates and
 * returns no SQL.
 */
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201852 : DatabaseInitializerBase
    {
        public MySqlInit201852(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201852) { }

        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            // The two booleans pass "0" as their last argument. The three varchar columns pass
            // true and a null last argument: SMSTextUser holds up to 255 characters, and the two
            // layout Guid columns up to 50.
            AddDatabaseColumn(new DbBool("ServiceOrderStates", "SendSMSToUser", false, "0"));
            AddDatabaseColumn(new DbVarchar("ServiceOrderStates", "SMSTextUser", 255, true, null));
            AddDatabaseColumn(new DbBool("ServiceOrderStates", "SendEmailToUser", false, "0"));
            AddDatabaseColumn(new DbVarchar("ServiceOrderStates", "UserEmailLayoutHTMLGuid", 50, true, null));
            AddDatabaseColumn(new DbVarchar("ServiceOrderStates", "UserEmailLayoutGuid", 50, true, null));
            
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
