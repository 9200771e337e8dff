using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.Utils
{
    public static partial class Extensions
    {
        /// <summary>
        /// Adds a column for each extra field the user defined for the type (its extra tables of
        /// one record per object), named "Table.Field" as ExtendableObject exposes them. path is
        /// put before the name when the row reaches the object through a property ("Document.");
        /// visible says whether the new columns start visible. Fields already present are not
        /// added twice.
        /// </summary>
        public static void AppendExtendableObjectColumns(this Type type, ObservableCollection<Column> columns, string path = null, bool visible = true)
        {
            if (type == null || columns == null)
            {
                return;
            }

            Dictionary<string, ExtraFieldsTable> tables;
            if (!GlobalVars.GlobalDictionaryExtraTablesByType.TryGetValue(type.Name, out tables))
            {
                return;
            }

            int index = columns.Count == 0 ? 0 : columns.Max(c => c.VisibleIndex) + 1;
            foreach (ExtraFieldsTable table in tables.Values.OrderBy(t => t.Order))
            {
                Dictionary<string, EntityExtraField> fields;
                if (table.AllowMultipleRegistries || !GlobalVars.GlobalDictionaryExtraFieldsByTable.TryGetValue(table.GetFullTableName(), out fields))
                {
                    continue;
                }

                foreach (EntityExtraField field in fields.Values.Where(f => !f.Inactive).OrderBy(f => f.Order))
                {
                    string fieldName = (path ?? string.Empty) + table.Name + "." + field.Name;
                    if (columns.Any(c => c.FieldName == fieldName))
                    {
                        continue;
                    }

                    var column = new Column(fieldName, string.IsNullOrEmpty(field.Description) ? field.Name : field.Description, true, null, 0, visible, false);
                    column.PropertyType = field.FieldType;
                    column.VisibleIndex = index++;
                    column.CellTemplateAttribute = new ExtendableObjectCellTemplateAttribute(path, table.Name, field.Name, field.FieldType ?? typeof(string), type, field.FormatType);
                    columns.Add(column);
                }
            }
        }

        /// <summary>
        /// The fields a document (header or line) has for the extra tables documents may reference
        /// (AllowInDocuments): "ExtraTableReferences.TABLE.Id", the Id of the chosen record, shown
        /// with the table's description. They match the custom values AppendExtraTableReferences
        /// gives the document.
        /// </summary>
        public static List<CustomField> GetExtraTableReferenceFields()
        {
            var fields = new List<CustomField>();
            if (GlobalVars.GlobalDictionaryExtraTablesByType == null)
            {
                return fields;
            }

            foreach (ExtraFieldsTable table in GlobalVars.GlobalDictionaryExtraTablesByType.Values.SelectMany(x => x.Values).Where(x => x.AllowInDocuments))
            {
                string name = "ExtraTableReferences." + table.Name + ".Id";
                if (fields.Any(f => f.Name == name))
                {
                    continue;
                }
                fields.Add(new CustomField(name, typeof(int), null, string.IsNullOrWhiteSpace(table.Description) ? table.Name : table.Description));
            }
            return fields;
        }
    }
}
