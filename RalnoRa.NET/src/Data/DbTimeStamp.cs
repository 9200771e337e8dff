/*
 * Describes a timestamp column whose raw SQL default is now() unless the caller passes another
 * value.
 */
namespace RalnoRa.Data
{
    public class DbTimeStamp : DatabaseColumnCreationDefinition
    {
        public DbTimeStamp(string tableName, string columnName, bool canBeNull = false, string realSqlDefaultValue = "now()")
            : base(tableName, columnName, "timestamp", 0, 0, false, false, canBeNull, realSqlDefaultValue)
        {
        }
    }
}
