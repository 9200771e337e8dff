/*
 * Describes a varchar column of caller-given size that builds its own add-column SQL.
 */
namespace RalnoRa.Data
{
    public class DbVarchar : DatabaseColumnCreationDefinition
    {
        public DbVarchar(string tableName, string columnName, int size, bool canBeNull = false, string realSqlDefaultValue = null)
            : base(tableName, columnName, "varchar", size, 0, true, false, canBeNull, realSqlDefaultValue)
        {
        }

        public override string GetAddColumnSqlString()
        {
            string defaultString = null;
            // Non-null columns default to an empty string literal unless the caller gives raw SQL.
            if(!this.CanBeNull)
            {
                if(string.IsNullOrEmpty(this.RealSqlDefaultValue))
                    defaultString = "''";
                else
                    defaultString = this.RealSqlDefaultValue;
            }

            // For example, column Name, size 50, not null and no default gives add column `Name`
            // varchar(50) not null default ''.
            return string.Format("add column `{0}` varchar({1}) {2}{3}", this.ColumnName, this.ColumnSize, this.CanBeNull ? "null" : "not null default ", defaultString);
        }
    }
}
