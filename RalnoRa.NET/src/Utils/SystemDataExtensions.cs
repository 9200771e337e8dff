/*
 * Extension methods that read typed values from DataRow and DbDataReader columns, treating missing
 * columns and DB nulls as absent values. The public GetValueOrFallback overloads start from a
 * fallback, or default(T), and a private TryGetValue overwrites it only when a non-null value is
 * present. All of them share a lenient boolean rule in which anything but "0" or "false" reads as
 * true, and every other conversion goes through Convert.ChangeType.
 */
using System;
using System.Data;

namespace RalnoRa.Utils
{
    public static class SystemDataExtensions
    {
        /// <summary>
        /// True when the column is absent from the row's table or holds DBNull, which lets callers
        /// avoid the ArgumentException that indexing an unknown column raises.
        /// </summary>
        public static bool IsNullOrMissing(this DataRow dataRow, string columnName)
        {
            return !dataRow.Table.Columns.Contains(columnName) || dataRow.IsNull(columnName);
        }

        /// <summary>
        /// The name the report widgets use for IsNullOrMissing.
        /// </summary>
        public static bool IsNullOrNotExists(this DataRow dataRow, string columnName)
        {
            return dataRow.IsNullOrMissing(columnName);
        }

        /// <summary>
        /// Returns false with default(T) when the column is missing or null; a value that
        /// Convert.ChangeType can't turn into T throws instead of returning false.
        /// </summary>
        public static bool GetValue<T>(this DataRow row, string columnName, out T value)
        {
            bool result = false;
            value = default(T);
            if (row.Table.Columns.Contains(columnName) && !row.IsNull(columnName))
            {
                value = (T)Convert.ChangeType(row[columnName], typeof(T));
                result = true;
            }

            return result;
        }

        /// <summary>
        /// fallbackCopy is the value TryGetValue may overwrite, so the fallback comes back
        /// unchanged when the column is missing or null.
        /// </summary>
        public static T GetValueOrFallback<T>(this DataRow row, string columnName, T fallback) where T : IConvertible
        {
            T fallbackCopy = fallback;
            TryGetValue(row, columnName, ref fallbackCopy);
            return fallbackCopy;
        }

        public static T GetValueOrFallback<T>(this DataRow row, int columnIndex, T fallback) where T : IConvertible
        {
            T fallbackCopy = fallback;
            TryGetValue(row, columnIndex, ref fallbackCopy);
            return fallbackCopy;
        }

        /// <summary>
        /// With no fallback given, default(T) is used: 0, false, or null for string.
        /// </summary>
        public static T GetValueOrFallback<T>(this DataRow row, string columnName) where T : IConvertible
        {
            return row.GetValueOrFallback(columnName, default(T));
        }

        public static T GetValueOrFallback<T>(this DataRow row, int columnIndex) where T : IConvertible
        {
            return row.GetValueOrFallback(columnIndex, default(T));
        }

        public static T GetValueOrFallback<T>(this System.Data.Common.DbDataReader reader, string columnName, T fallback) where T : IConvertible
        {
            T fallbackCopy = fallback;
            TryGetValue(reader, columnName, ref fallbackCopy);
            
            return fallbackCopy;
        }
        public static T GetValueOrFallback<T>(this System.Data.Common.DbDataReader reader, string columnName) where T : IConvertible
        {
            return reader.GetValueOrFallback(columnName, default(T));
        }

        /// <summary>
        /// Booleans are read leniently: only "0" and "false" (in any case) give false, so "1",
        /// "yes" and "" all give true. Nothing here catches conversion errors, so data that
        /// ChangeType can't convert throws to the caller.
        /// </summary>
        private static void TryGetValue<T>(DataRow row, string columnName, ref T value) where T : IConvertible
        {
            if (row.Table.Columns.Contains(columnName) && !row.IsNull(columnName))
            {
                object raw = row[columnName];
                if (typeof(T) == typeof(bool))
                {
                    try
                    {
                        string v = raw.ToString();
                        raw = v != "0" && !v.Equals("false", StringComparison.InvariantCultureIgnoreCase);
                    }
                    catch
                    {
                        raw = Convert.ToBoolean(raw);
                    }
                }

                value = (T)Convert.ChangeType(raw, typeof(T));
            }
        }

        /// <summary>
        /// The index variant has no column check, so an out-of-range index throws; otherwise it
        /// follows the same rules as the name variant.
        /// </summary>
        private static void TryGetValue<T>(DataRow row, int columnIndex, ref T value) where T : IConvertible
        {
            if (!row.IsNull(columnIndex))
            {
                object raw = row[columnIndex];
                if (typeof(T) == typeof(bool))
                {
                    try
                    {
                        string v = raw.ToString();
                        raw = v != "0" && !v.Equals("false", StringComparison.InvariantCultureIgnoreCase);
                    }
                    catch
                    {
                        raw = Convert.ToBoolean(raw);
                    }
                }

                value = (T)Convert.ChangeType(raw, typeof(T));
                
            }
        }

        /// <summary>
        /// Unlike the DataRow variants, every failure is swallowed and leaves the fallback, whether
        /// it is an unknown column from GetOrdinal or a conversion error.
        /// </summary>
        private static void TryGetValue<T>(System.Data.Common.DbDataReader reader, string columnName, ref T value) where T : IConvertible
        {
            try
            {
                int o = reader.GetOrdinal(columnName);
                if (!reader.IsDBNull(o))
                {
                    if (typeof(T) == typeof(bool))
                    {
                        bool boolValue;
                        try
                        {
                            string v = reader.GetValue(o).ToString();
                            boolValue = v != "0" && !v.Equals("false", StringComparison.InvariantCultureIgnoreCase);
                        }
                        catch
                        {
                            boolValue = Convert.ToBoolean(reader.GetValue(o));
                        }
                        
                        value = (T)Convert.ChangeType(boolValue, typeof(T));
                    }
                    else
                    {
                        value = (T)Convert.ChangeType(reader.GetValue(o), typeof(T));
                    }
                    
                }
            }
            catch { }
        }
    }
}
