/*
 * Describes a boolean column with no size or precision; nullability and a raw SQL default are
 * optional.
 */
namespace RalnoRa.Data
{
    public class DbBool : DatabaseColumnCreationDefinition
    {
        public DbBool(string tableName, string columnName, bool canBeNull = false, string realSqlDefaultValue = "")
            : base(tableName, columnName, "boolean", 0, 0, false, false, canBeNull, realSqlDefaultValue)
        {
        }
    }
}
