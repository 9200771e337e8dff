using System;
using System.Collections.Generic;
using System.Data;

namespace RalnoRa.CloudSync
{
    /// <summary>
    /// Rows of one entity type as sent to the cloud: the column names once, then one list of
    /// values per row in column order, and the tables related to them. A table marked Delete
    /// holds only the key values of the rows to delete.
    /// </summary>
    public class CloudSyncTable
    {
        public CloudSyncTable(string typeName)
        {
            TypeName = typeName;
            Columns = new List<string>();
            Values = new List<List<object>>();
            RelatedData = new List<CloudSyncTable>();
        }

        public string TypeName { get; set; }
        public bool Delete { get; set; }
        public List<string> Columns { get; set; }
        public List<List<object>> Values { get; set; }
        public List<CloudSyncTable> RelatedData { get; set; }

        public void FillColumns(DataColumnCollection columns)
        {
            Columns.Clear();
            foreach (DataColumn column in columns)
                Columns.Add(column.ColumnName);
        }

        /// <summary>
        /// Adds the row's values in column order; a database null is sent as null.
        /// </summary>
        public void AddRow(DataRow row)
        {
            var values = new List<object>(Columns.Count);
            foreach (var column in Columns)
                values.Add(row.Table.Columns.Contains(column) && !row.IsNull(column) ? row[column] : null);
            Values.Add(values);
        }

        /// <summary>
        /// Sets one value of the last row (a first row is made when there is none). With newRow
        /// the value starts a new row; with replace an existing value of the column is
        /// overwritten, otherwise the column is added again. A column not known yet is added, and
        /// the rows before get null for it.
        /// </summary>
        public void AddValue(string column, object value, bool newRow, bool replace)
        {
            if (newRow || Values.Count == 0)
            {
                var row = new List<object>(Columns.Count);
                for (int i = 0; i < Columns.Count; i++)
                    row.Add(null);
                Values.Add(row);
            }
            var current = Values[Values.Count - 1];
            int index = replace ? Columns.IndexOf(column) : -1;
            if (index < 0)
            {
                Columns.Add(column);
                foreach (var row in Values)
                    row.Add(null);
                index = Columns.Count - 1;
            }
            current[index] = value;
        }

        public void AddRelatedData(List<CloudSyncTable> tables)
        {
            if (tables != null)
                RelatedData.AddRange(tables);
        }
    }
}
