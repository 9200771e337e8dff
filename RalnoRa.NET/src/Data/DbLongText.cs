/*
 * Describes a longtext column with no size or precision; nullability and a raw SQL default are
 * optional arguments.
 */
namespace RalnoRa.Data
{
    public class DbLongText : DatabaseColumnCreationDefinition
    {
        public DbLongText(string tableName, string columnName, bool canBeNull = false, string realSqlDefaultValue = "")
            : base(tableName, columnName, "longtext", 0, 0, false, false, canBeNull, realSqlDefaultValue)
        {
        }
    }
}
