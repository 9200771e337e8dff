/*
 * Describes a non-null int column whose add-column SQL it overrides so the column is
 * auto-incremented.
 */
namespace RalnoRa.Data
{
    public class DbIntAutoIncrement : DatabaseColumnCreationDefinition
    {
        public DbIntAutoIncrement(string tableName, string columnName)
            : base(tableName, columnName, "int", 0, 0, false, false, false, "")
        {
        }

        public override string GetAddColumnSqlString()
        {
            // Size is off here, so for column Id this yields add column `Id` int not null
            // auto_increment.
            return string.Format("add column `{0}` {1}{2}{3} {4} {5}",
                this.ColumnName,
                this.RealSqlTypeString,
                this.HasSize ? "(" + this.ColumnSize.ToString() : "",
                this.HasSize && this.HasPrecision ? ("," + this.ColumnPrecision.ToString() + ")") : this.HasSize ? ")" : "",
                "not null",
                "auto_increment");
        }
    }
}
