/*
 * Describes a datetime column with no size or precision; callers may allow nulls and give a raw
 * SQL default.
 */
namespace RalnoRa.Data
{
    public class DbDateTime : DatabaseColumnCreationDefinition
    {
        public DbDateTime(string tableName, string columnName, bool canBeNull = false, string realSqlDefaultValue = "")
            : base(tableName, columnName, "datetime", 0, 0, false, false, canBeNull, realSqlDefaultValue)
        {
        }
    }
}
