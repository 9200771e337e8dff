using System;
using System.Data;

namespace RalnoRa.Data
{
    public static class DbDataReaderExtensions
    {
        /// <summary>
        /// The ordinal of the column, or -1 when the reader has no column of that name (GetOrdinal
        /// would throw), so a column that older databases lack can be read when present.
        /// </summary>
        public static int GetOrdinalIfExists(this IDataRecord reader, string name)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (string.Equals(reader.GetName(i), name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
