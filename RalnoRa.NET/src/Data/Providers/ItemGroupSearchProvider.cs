/*
 * Indexes the item groups held in GlobalVars.GlobalListItemGroups and resolves hits back from that
 * same in-memory list, without reading the database. Each entry is keyed by the group's Id string.
 * Parent details are copied into the entry so that a group can be found by its parent's
 * description. The group itself can append further fields through AddToIndexData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework.Search;
using RalnoRa.Utils;

namespace  RalnoRa.Data.Providers
{
    public class ItemGroupSearchProvider : ILuceneSearchEntityProvider
    {
        
        public Type Id { get { return typeof(ItemGroupBE); } }
        public bool BuildOnStartup { get { return true; } }

        public object ConvertToEntity(EntityIndexData Values)
        {
            // Matches each group's Id text against the entry Id; a group no longer in the list
            // yields null.
            if (GlobalVars.GlobalListItemGroups.Any(x => x.Id.ToString() == Values.Id))
            {
                return GlobalVars.GlobalListItemGroups.FirstOrDefault(x => x.Id.ToString() == Values.Id);
            }
            else
                return null;
        }

        /// <summary>
        /// Returns the Id string used as the index key; null or non-group objects give null.
        /// </summary>
        public string GetEntityId(object entity)
        {
            if (entity is ItemGroupBE)
            {
                return (entity as ItemGroupBE).Id.ToString();
            }
            else
            {
                return null;
            }
        }

        public EntityIndexData GetIndexData(object entity)
        {
            return GetIndexData(entity as ItemGroupBE);
        }
        private EntityIndexData GetIndexData(ItemGroupBE value)
        {
            if (value == null)
                return null;
            EntityIndexData Data = new EntityIndexData(value.Id.ToString());
            AddIndexData(Data, "Id", value.Id.ToString());
            AddIndexData(Data, "Description", value.Description);
            AddIndexData(Data, "ExtraDescription", value.ExtraDescription);
            // Parent fields are added only when the ParentGroup object is loaded; an IdParent
            // value without it adds nothing.
            if (value.ParentGroup != null)
            {
                AddIndexData(Data, "IdParent", value.IdParent.ToString());
                AddIndexData(Data, "ParentGroupDescription", value.ParentGroup.Description);
            }
            // Runs after the fixed fields, so any fields the group adds come last in the entry.
            value.AddToIndexData(Data);
            return Data;
        }
        private void AddIndexData(EntityIndexData IndexData, String FieldName, String FieldValue)
        {
            if (!String.IsNullOrEmpty(FieldValue))
            {
                IndexData.Fields.Add(new IndexField(FieldName, FieldValue));
            }
        }
        /// <summary>
        /// Builds one entry per group, in list order; an empty list gives an empty result.
        /// </summary>
        public List<EntityIndexData> GetIndexData()
        {
            List<EntityIndexData> IndexData = new List<EntityIndexData>();
            for (int i = 0; i < GlobalVars.GlobalListItemGroups.Count; i++)
            {
                IndexData.Add(GetIndexData(GlobalVars.GlobalListItemGroups[i]));
            }
            return IndexData;
        }
    }
}
