/*
 * Describes a mediumblob column with no size or precision; nullability and a raw SQL default are
 * optional arguments.
 */
namespace RalnoRa.Data
{
    public class DbMediumBlob : DatabaseColumnCreationDefinition
    {
        public DbMediumBlob(string tableName, string columnName, bool canBeNull = false, string realSqlDefaultValue = "")
            : base(tableName, columnName, "mediumblob", 0, 0, false, false, canBeNull, realSqlDefaultValue)
        {
        }
    }
}
