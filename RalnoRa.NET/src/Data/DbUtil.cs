using System;
using System.Globalization;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Reading values that the two database kinds store differently, and SQL fragments written in
    /// the dialect of the database in use (1 = MySQL/MariaDB, 2 = SQLite).
    /// </summary>
    public static class DbUtil
    {
        /// <summary>
        /// A boolean column as either database returns it: bool, a number (non-zero is true), a
        /// bit value as bytes, or text ("1", "true", "-1"). Null and DBNull are false. Also callable
        /// on the value itself (row["Column"].GetBoolean()).
        /// </summary>
        public static bool GetBoolean(this object value)
        {
            if (value == null || value == DBNull.Value)
                return false;
            if (value is bool)
                return (bool)value;
            if (value is byte[])
            {
                foreach (byte b in (byte[])value)
                {
                    if (b != 0)
                        return true;
                }
                return false;
            }
            if (value is IConvertible && !(value is string))
            {
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
            }
            string text = value.ToString().Trim();
            bool result;
            if (bool.TryParse(text, out result))
                return result;
            decimal number;
            if (decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                return number != 0;
            return false;
        }

        /// <summary>The same reading for either database kind; the kind is taken for the callers that pass it.</summary>
        public static bool GetBoolean(int dbType, object value)
        {
            return GetBoolean(value);
        }

        /// <summary>SQL casting a column (or expression) to an integer, with a default for NULL.</summary>
        public static string CastToInt(int dbType, string column, int defaultValue)
        {
            if (dbType == (int)IniFile.DatabaseType.SQLite)
                return "cast(ifnull(" + column + ", " + defaultValue.ToString(CultureInfo.InvariantCulture) + ") as integer)";
            return "cast(ifnull(" + column + ", " + defaultValue.ToString(CultureInfo.InvariantCulture) + ") as signed)";
        }

        /// <summary>
        /// SQL casting an expression to decimal(precision, scale), for the database in use. With a
        /// default, NULL gives the default.
        /// </summary>
        public static string CastToDecimal(string expression, int precision, int scale, decimal? defaultValue = null)
        {
            if (defaultValue.HasValue)
                expression = "ifnull(" + expression + ", " + defaultValue.Value.ToString(CultureInfo.InvariantCulture) + ")";
            if (CurrentDbType() == 2)
                return "cast(" + expression + " as real)";
            return "cast(" + expression + " as decimal(" + precision + "," + scale + "))";
        }

        /// <summary>SQL joining the expressions as text: concat(...) in MySQL, || in SQLite.</summary>
        public static string GetConcatExpression(params string[] expressions)
        {
            if (CurrentDbType() == 2)
                return "(" + string.Join(" || ", expressions) + ")";
            return "concat(" + string.Join(", ", expressions) + ")";
        }

        /// <summary>
        /// ORDER BY fragment for a key kept as text, so that numeric keys sort as numbers
        /// ("2" before "10") and other keys alphabetically.
        /// </summary>
        public static string GetSQLOrderBy(string column)
        {
            return "length(" + column + "), " + column;
        }

        /// <summary>
        /// The date and time of the database server (the clock every terminal shares); the local
        /// clock when there is no database or it cannot answer.
        /// </summary>
        public static DateTime GetSessionDateTime()
        {
            try
            {
                if (Db.CurrentDatabase != null)
                {
                    object value = Db.CurrentDatabase.ExecuteScalarCommand(Db.CurrentDatabase.DbType == (int)IniFile.DatabaseType.SQLite ? "select datetime('now','localtime');" : "select now();");
                    if (value != null && value != DBNull.Value)
                        return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return DateTime.Now;
        }

        private static int CurrentDbType()
        {
            return Db.CurrentDatabase != null ? Db.CurrentDatabase.DbType : IniFile.DbType;
        }
    }
}
