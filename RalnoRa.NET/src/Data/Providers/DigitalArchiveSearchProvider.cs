/*
 * Feeds the search index with DigitalArchive records and turns search hits back into archives. The
 * bulk method reads guid, name, description and hashtag from the digitalarchive table and builds a
 * lightweight DigitalArchive for each row. Each of those objects goes through the same per-entity
 * builder used for single entities, so both paths produce the same set of fields. Every entry is
 * keyed by the archive's Guid string, which is also what GetEntityId returns and what
 * ConvertToEntity passes to DigitalArchiveProvider.Get.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Framework.Search;
using RalnoRa.Utils;

namespace  RalnoRa.Data.Providers
{
    public class DigitalArchiveSearchProvider : ILuceneSearchEntityProvider
    {
        public Type Id { get { return typeof(DigitalArchive); } }
        public bool BuildOnStartup { get { return true; } }

        /// <summary>
        /// Resolves a hit only by the Id string stored in the entry, through a new
        /// DigitalArchiveProvider; the entry's other fields are not used.
        /// </summary>
        public object ConvertToEntity(EntityIndexData Values)
        {
            DigitalArchiveProvider digitalArchiveProvider = new DigitalArchiveProvider();
            return digitalArchiveProvider.Get(Values.Id);
        }

        /// <summary>
        /// Returns the same Guid string used as the index key, so an entity can be matched to its
        /// entry; null or any non-archive object gives null.
        /// </summary>
        public string GetEntityId(object entity)
        {
            if (entity is DigitalArchive)
            {
                return (entity as DigitalArchive).Guid.ToString();
            }
            else
            {
                return null;
            }
        }

        public EntityIndexData GetIndexData(object entity)
        {
            return GetIndexData(entity as DigitalArchive);
        }
        /// <summary>
        /// Null in, null out; a non-archive passed through the object overload also ends here as
        /// null because of the as-cast.
        /// </summary>
        private EntityIndexData GetIndexData(DigitalArchive value)
        {
            if (value == null)
                return null;
            EntityIndexData Data = new EntityIndexData(value.Guid.ToString());
            AddIndexData(Data, "Guid", value.Guid.ToString());
            AddIndexData(Data, "Name", value.Name);
            AddIndexData(Data, "Description", value.Description);
            // The tag is stored with a leading '#', e.g. "summer" is indexed as "#summer"; a blank
            // or whitespace-only tag adds no field.
            if (!string.IsNullOrWhiteSpace(value.HashTag))
            {
                AddIndexData(Data, "HashTag", "#" + value.HashTag);
            }
            return Data;
        }
        /// <summary>
        /// Only null or empty values are skipped, so whitespace-only text still becomes a field.
        /// </summary>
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

                string query = "SELECT  guid, Name, description, hashtag FROM digitalarchive;";
                System.Data.DataTable Res = Db.CurrentDatabase.GetDataTable(query);

                for (int i = 0; i < Res.Rows.Count; i++)
                {
                    // A row without a guid has no index key and is skipped.
                    if (Res.Rows[i].IsNullOrNotExists("Guid"))
                        continue;
                    DigitalArchive value = new DigitalArchive();
                    value.Guid = new Guid(Res.Rows[i]["Guid"].ToString());
                    value.Name = Res.Rows[i].IsNullOrNotExists("Name") ? null : Res.Rows[i]["Name"].ToString();
                    value.Description = Res.Rows[i].IsNullOrNotExists("description") ? null : Res.Rows[i]["description"].ToString();
                    value.HashTag = Res.Rows[i].IsNullOrNotExists("HashTag") ? null : Res.Rows[i]["HashTag"].ToString();
                    indexData.Add(GetIndexData(value));
                }
                return indexData;
            }
            catch (Exception ex)
            {
                // Any failure, including a malformed guid in a single row, discards the whole
                // batch and returns an empty list instead of a partial one.
                Log.Write("Error getting index data for digital archives...");
                Log.Write(ex);
                return new List<EntityIndexData>();
            }
        }
    }
}
