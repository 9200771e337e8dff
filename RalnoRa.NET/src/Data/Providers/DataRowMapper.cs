/*
 * Copies table rows onto entities by reflection and builds the matching parameterised INSERT and
 * UPDATE statements, with no state kept between calls. Fill walks an entity's settable properties,
 * finds each one's column and passes the cell through TryConvert; FillAll runs Fill on a fresh T
 * for each row. Save picks InsertSql or UpdateSql and pairs it with Parameters, which names every
 * parameter "@p_" plus the column, so the placeholders and parameters line up only when all three
 * get the same column list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// Moves values between table rows and entities whose properties carry the column names. Reading
    /// sets every writable property that has a column of the same name (case ignored) and a value;
    /// writing builds parameterised INSERT and UPDATE statements for a given column list.
    /// </summary>
    public static class DataRowMapper
    {
        public static T Fill<T>(T target, DataRow row)
        {
            // Indexers are left out because setting them needs index arguments that Fill does not
            // have.
            var properties = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0);
            foreach (var property in properties)
            {
                // A missing or null column leaves the property as it was, so a new T keeps its
                // default there.
                if (!row.Table.Columns.Contains(property.Name) || row.IsNull(property.Name))
                    continue;
                object value;
                // A value TryConvert rejects is skipped silently instead of throwing.
                if (TryConvert(row[property.Name], property.PropertyType, out value))
                    property.SetValue(target, value);
            }
            return target;
        }

        public static List<T> FillAll<T>(DataTable table) where T : new()
        {
            var result = new List<T>();
            // A null table gives an empty list rather than an exception.
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                    result.Add(Fill(new T(), row));
            }
            return result;
        }

        public static bool TryConvert(object value, Type type, out object result)
        {
            result = null;
            // A nullable property converts to its underlying type, e.g. int? to int; the boxed int
            // then assigns to the int? property.
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                // Booleans: the string "TRUE" or "1" gives true and "yes" gives false, while a
                // number is true when non-zero, e.g. 2 gives true.
                if (target.IsInstanceOfType(value))
                    result = value;
                else if (target == typeof(string))
                    result = Convert.ToString(value, CultureInfo.InvariantCulture);
                else if (target == typeof(bool))
                    result = value is string ? (string)value == "1" || string.Equals((string)value, "true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
                else if (target == typeof(Guid))
                    result = value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
                else if (target.IsEnum)
                    result = Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                else if (target == typeof(DateTime) || target.IsPrimitive || target == typeof(decimal))
                    result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                else
                    return false;
                // Any other target, such as TimeSpan or a class, falls into the else branch,
                // returns false and leaves the property unset.
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }

        /// <summary>
        /// One parameter "@p_column" per column, with the value of the property of that name. A
        /// Guid goes as text, an enum as its number.
        /// </summary>
        public static IDbDataParameter[] Parameters(DbUniversal db, object source, IEnumerable<string> columns)
        {
            var type = source.GetType();
            return columns.Select(c =>
            {
                var property = type.GetProperty(c, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // A column with no matching property is sent as DBNull.
                object value = property == null ? null : property.GetValue(source);
                if (value is Guid)
                    value = value.ToString();
                else if (value != null && value.GetType().IsEnum)
                    value = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                return (IDbDataParameter)db.CreateParameter("@p_" + c, value ?? DBNull.Value);
            }).ToArray();
        }

        public static string InsertSql(string table, IList<string> columns)
        {
            return "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (" +
                string.Join(", ", columns.Select(c => "@p_" + c)) + ");";
        }

        public static string UpdateSql(string table, IList<string> columns, IList<string> keys)
        {
            // Key columns leave the SET list and form the WHERE. For example, columns [Id, Name]
            // with keys [Id] give "UPDATE t SET Name = @p_Name WHERE Id = @p_Id;". The key match
            // is case-sensitive.
            return "UPDATE " + table + " SET " + string.Join(", ", columns.Where(c => !keys.Contains(c)).Select(c => c + " = @p_" + c)) +
                " WHERE " + string.Join(" AND ", keys.Select(k => k + " = @p_" + k)) + ";";
        }

        /// <summary>
        /// Inserts or updates the row of the entity; the key columns must be in the column list.
        /// </summary>
        public static int Save(DbUniversal db, string table, object entity, IList<string> columns, IList<string> keys, bool isNew)
        {
            var sql = isNew ? InsertSql(table, columns) : UpdateSql(table, columns, keys);
            // Parameters are made only for the columns list, so a key missing from it would leave
            // its WHERE placeholder without a value.
            return db.ExecuteCommand(sql, Parameters(db, entity, columns));
        }
    }
}
