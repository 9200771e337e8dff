/*
 * Describes a varbinary column of caller-given size, passing an empty default since none can be
 * supplied.
 */
namespace RalnoRa.Data
{
    public class DbVarBinary : DatabaseColumnCreationDefinition
    {
        public DbVarBinary(string tableName, string columnName, int size, bool canBeNull = false)
            : base(tableName, columnName, "varbinary", size, 0, true, false, canBeNull, "")
        {
        }
    }
}
