/*
 * Describes an int column with no size or precision; nullability and a raw SQL default are
 * optional.
 */
namespace RalnoRa.Data
{
    public class DbInt : DatabaseColumnCreationDefinition
    {
        public DbInt(string tableName, string columnName, bool canBeNull = false, string realSqlDefaultValue = "")
            : base(tableName, columnName, "int", 0, 0, false, false, canBeNull, realSqlDefaultValue)
        {
        }
    }
}
