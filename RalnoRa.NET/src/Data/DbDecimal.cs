/*
 * Describes a decimal column whose caller-given size and precision are both flagged as used, for
 * example size 10 with precision 2.
 */
namespace RalnoRa.Data
{
    public class DbDecimal : DatabaseColumnCreationDefinition
    {
        public DbDecimal(string tableName, string columnName, int size, int precision, bool canBeNull = false, string realSqlDefaultValue = "")
            : base(tableName, columnName, "decimal", size, precision, true, true, canBeNull, realSqlDefaultValue)
        {
        }
    }
}
