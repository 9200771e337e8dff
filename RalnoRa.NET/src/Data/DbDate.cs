/*
 * Describes a date column with no size or precision; nullability and a raw SQL default are
 * optional.
 */
namespace RalnoRa.Data
{
    public class DbDate : DatabaseColumnCreationDefinition
    {
        public DbDate(string tableName, string columnName, bool canBeNull = false, string realSqlDefaultValue = "")
            : base(tableName, columnName, "date", 0, 0, false, false, canBeNull, realSqlDefaultValue)
        {
        }
    }
}
