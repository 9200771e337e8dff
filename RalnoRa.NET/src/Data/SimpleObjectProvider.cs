using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalnoRa.Data
{
    /// <summary>
    /// Reads the small lookup tables of ISimpleObject classes (states, types, brands...): the
    /// class names its table, its fields and how to fill itself from a row.
    /// </summary>
    public class SimpleObjectProvider<T> where T : ISimpleObject, new()
    {
        private readonly DbUniversal _currentDb;

        public SimpleObjectProvider() : this(Db.CurrentDatabase)
        {
        }

        public SimpleObjectProvider(DbUniversal database)
        {
            _currentDb = database;
        }

        /// <summary>
        /// Every row of the class's table, ordered by its primary keys (when it has them).
        /// </summary>
        public List<T> GetAll()
        {
            ISimpleObject prototype = new T();
            string fields = prototype.FieldList == null || prototype.FieldList.Length == 0
                ? "*"
                : string.Join(", ", prototype.FieldList);
            string sql = "select " + fields + " from " + prototype.TableName;
            if (prototype.PrimaryKeys != null && prototype.PrimaryKeys.Length > 0)
            {
                sql += " order by " + string.Join(", ", prototype.PrimaryKeys);
            }

            var list = new List<T>();
            DataTable table = _currentDb.GetDataTable(sql + ";");
            if (table == null)
            {
                return list;
            }
            foreach (DataRow row in table.Rows)
            {
                T item = new T();
                item.Fill(row);
                list.Add(item);
            }
            return list;
        }
    }
}
