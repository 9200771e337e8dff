/*
 * Describes a text column with no size or precision; nullability and a raw SQL default are
 * optional.
 */
namespace RalnoRa.Data
{
    public class DbText : DatabaseColumnCreationDefinition
    {
        public DbText(string tableName, string columnName, bool canBeNull = false, string realSqlDefaultValue = "")
            : base(tableName, columnName, "text", 0, 0, false, false, canBeNull, realSqlDefaultValue)
        {
        }
    }
}
