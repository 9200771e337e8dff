/*
 * Column descriptions that render themselves as MySQL ADD COLUMN clauses;
 * DatabaseInitializerBase.AddDatabaseColumn calls GetAddColumnSqlString and groups the clauses per
 * table. Subclasses such as DbChar fix the SQL type and size flags and pass the rest through.
 */
#nullable enable
namespace RalnoRa.Data
{
    public abstract class DatabaseColumnCreationDefinition
    {
        public DatabaseColumnCreationDefinition(string tableName, string columnName, string realSqlTypeString, int columnSize,
            int columnPrecision, bool hasSize, bool hasPrecision, bool canBeNull, string? realSqlDefaultValue)
        {
            TableName = tableName;
            ColumnName = columnName;
            RealSqlTypeString = realSqlTypeString;
            ColumnSize = columnSize;
            ColumnPrecision = columnPrecision;
            HasSize = hasSize;
            HasPrecision = hasPrecision;
            CanBeNull = canBeNull;
            RealSqlDefaultValue = realSqlDefaultValue;
        }
        /// <summary>
        /// Settable so the base helpers can reuse one definition across several tables by changing
        /// only this value.
        /// </summary>
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public string RealSqlTypeString { get; set; }
        public int ColumnSize { get; set; }
        public int ColumnPrecision { get; set; }
        public bool HasSize { get; set; }
        public bool HasPrecision { get; set; }
        public bool CanBeNull { get; set; }
        public string? RealSqlDefaultValue { get; set; }

        public virtual string GetAddColumnSqlString()
        {
            // Size and precision are written only when HasSize is true; HasPrecision alone adds
            // nothing. With type decimal, size 18, precision 6, not nullable and default 0 the
            // result is add column X decimal(18,6) not null default 0, with X in backticks; a null
            // or empty default drops the default clause.
            return string.Format("add column `{0}` {1}{2}{3} {4} {5}",
                ColumnName,
                RealSqlTypeString,
                HasSize ?
                    "(" + ColumnSize.ToString() : "",
                HasSize && HasPrecision ?
                    "," + ColumnPrecision.ToString() + ")" :
                    HasSize ? ")" : "",
                CanBeNull ?
                    "null" :
                    "not null",
                string.IsNullOrEmpty(RealSqlDefaultValue) ?
                    "" : "default " + RealSqlDefaultValue
                );
        }
    }

    public class DbChar : DatabaseColumnCreationDefinition
    {
        /// <summary>
        /// With no size flags and the defaults left in place, DbChar("T", "Code") renders as add
        /// column Code char not null, with a trailing space left by the empty default.
        /// </summary>
        public DbChar(string tableName, string columnName, bool canBeNull = false, string realSqlDefaultValue = "") : base(tableName, columnName,
            "char", default, default, false, false,
            canBeNull, realSqlDefaultValue)
        {

        }
    }
}
