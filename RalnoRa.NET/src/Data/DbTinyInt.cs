/*
 * Describes a tinyint column with no size or precision; nullability and a raw SQL default are
 * optional arguments.
 */
namespace RalnoRa.Data
{
    public class DbTinyInt : DatabaseColumnCreationDefinition
    {
        public DbTinyInt(string tableName, string columnName, bool canBeNull = false, string realSqlDefaultValue = "")
            : base(tableName, columnName, "tinyint", 0, 0, false, false, canBeNull, realSqlDefaultValue)
        {
        }
    }
}
