/*
 * Indexes print layouts from two sources, the rows of the EntityLayouts table and the in-memory
 * LayoutProvider.BaseLayoutList. Both sources are keyed by the layout's Guid string.
 * ConvertToEntity follows the same split, checking the base list first and loading from the
 * database only when no base layout matches. Database rows become temporary Layout objects, so
 * they go through the same per-layout builder as base layouts.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Framework.Search;
using RalnoRa.Utils;
using RalnoRa.Utils.Printing;
using System.Linq;

namespace  RalnoRa.Data.Providers
{
    public class LayoutsSearchProvider : ILuceneSearchEntityProvider
    {
        public Type Id { get { return typeof(Layout); } }
        public bool BuildOnStartup { get { return true; } }

        /// <summary>
        /// An Id that is not a valid Guid string makes the database branch throw from the Guid
        /// constructor.
        /// </summary>
        public object ConvertToEntity(EntityIndexData Values)
        {
            // Hits are resolved first against the base list, then against the layout rows in the
            // database.
            if (LayoutProvider.BaseLayoutList.Any(x => x.Guid.ToString() == Values.Id))
            {
                return LayoutProvider.BaseLayoutList.FirstOrDefault(x => x.Guid.ToString() == Values.Id);
            }
            else
                return new LayoutProvider().Get(new Guid(Values.Id));
        }

        /// <summary>
        /// Returns the Guid string used as the index key; null or non-layout objects give null.
        /// </summary>
        public string GetEntityId(object entity)
        {
            if (entity is Layout)
            {
                return (entity as Layout).Guid.ToString();
            }
            else
            {
                return null;
            }
        }

        public EntityIndexData GetIndexData(object entity)
        {
            return GetIndexData(entity as Layout);
        }
        /// <summary>
        /// Null in, null out; non-layouts passed through the object overload end here as null.
        /// </summary>
        private EntityIndexData GetIndexData(Layout value)
        {
            if (value == null)
                return null;
            EntityIndexData Data = new EntityIndexData(value.Guid.ToString());
            AddIndexData(Data, "Name", value.Name);
            AddIndexData(Data, "VisualPath", value.VisualPath);
            // The tag gets a leading '#', e.g. "invoice" becomes "#invoice"; a blank tag adds no
            // field.
            if (!string.IsNullOrWhiteSpace(value.HashTag))
            {
                AddIndexData(Data, "HashTag", "#" + value.HashTag);
            }
            return Data;
        }
        private void AddIndexData(EntityIndexData IndexData, String FieldName, String FieldValue)
        {
            if (!String.IsNullOrEmpty(FieldValue))
            {
                IndexData.Fields.Add(new IndexField(FieldName, FieldValue));
            }
        }
        public List<EntityIndexData> GetIndexData()
        {
            try
            {
                var indexData = new List<EntityIndexData>();

                string query = "SELECT Guid, Name, Path, HashTag FROM EntityLayouts;";
                System.Data.DataTable Res = Db.CurrentDatabase.GetDataTable(query);

                for (int i = 0; i < Res.Rows.Count; i++)
                {
                    // A row without a guid has no index key and is skipped.
                    if (Res.Rows[i].IsNullOrNotExists("Guid"))
                        continue;
                    Layout value = new Layout();
                    value.Guid = new Guid(Res.Rows[i]["Guid"].ToString());
                    value.Name = Res.Rows[i].IsNullOrNotExists("Name") ? null : Res.Rows[i]["Name"].ToString();
                    value.Path = Res.Rows[i].IsNullOrNotExists("Path") ? null : Res.Rows[i]["Path"].ToString();
                    value.HashTag = Res.Rows[i].IsNullOrNotExists("HashTag") ? null : Res.Rows[i]["HashTag"].ToString();
                    indexData.Add(GetIndexData(value));
                }

                // Base layouts are appended after the database rows; if one shares a Guid with a
                // row, both entries end up in the list.
                foreach (Layout item in LayoutProvider.BaseLayoutList)
                {
                    indexData.Add(GetIndexData(item));
                }
                return indexData;
            }
            catch (Exception ex)
            {
                // Any failure, in either the row loop or the base-list loop, discards everything
                // and returns an empty list.
                Log.Write("Error getin index data for layous...");
                Log.Write(ex);
                return new List<EntityIndexData>();
            }
        }
    }
}
