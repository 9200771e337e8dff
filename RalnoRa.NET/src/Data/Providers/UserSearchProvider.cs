/*
 * Indexes the users held in GlobalVars.GlobalListEmployee and resolves hits back from that list by
 * their Id string. Names, contact details, address and notes become searchable fields. Each user
 * can append further fields through AddToIndexData, which runs after the fixed ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework.Search;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    public class UserSearchProvider : ILuceneSearchEntityProvider
    {

        public Type Id { get { return typeof(UserBE); } }
        public bool BuildOnStartup { get { return true; } }

        /// <summary>
        /// Matches each user's Id text against the entry Id; a user no longer in the list yields
        /// null.
        /// </summary>
        public object ConvertToEntity(EntityIndexData Values)
        {
            if (GlobalVars.GlobalListEmployee.Any(x => x.Id.ToString() == Values.Id))
            {
                return GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id.ToString() == Values.Id);
            }
            else
                return null;
        }

        /// <summary>
        /// Returns the Id string used as the index key; null or non-user objects give null.
        /// </summary>
        public string GetEntityId(object entity)
        {
            if (entity is UserBE)
            {
                return (entity as UserBE).Id.ToString();
            }
            else
            {
                return null;
            }
        }

        public EntityIndexData GetIndexData(object entity)
        {
            return GetIndexData(entity as UserBE);
        }
        /// <summary>
        /// Null in, null out; fields with null or empty values are left out by AddIndexData.
        /// </summary>
        private EntityIndexData GetIndexData(UserBE value)
        {
            if (value == null)
                return null;
            EntityIndexData Data = new EntityIndexData(value.Id.ToString());
            AddIndexData(Data, "Name", value.Name);
            AddIndexData(Data, "MobilePhone", value.MobilePhone);
            AddIndexData(Data, "Phone", value.Phone);
            AddIndexData(Data, "Email", value.Email);
            AddIndexData(Data, "Vat", value.Vat);
            AddIndexData(Data, "Address", value.Address);
            AddIndexData(Data, "PostalCode", value.PostalCode);
            AddIndexData(Data, "City", value.City);
            AddIndexData(Data, "State", value.State);
            AddIndexData(Data, "Obs", value.Obs);
            // BI is converted with ToString, so it is indexed whenever its text form is non-empty.
            AddIndexData(Data, "BI", value.BI.ToString());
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
        /// Builds one entry per user, in list order; an empty list gives an empty result.
        /// </summary>
        public List<EntityIndexData> GetIndexData()
        {
            List<EntityIndexData> IndexData = new List<EntityIndexData>();
            for (int i = 0; i < GlobalVars.GlobalListEmployee.Count; i++)
            {
                IndexData.Add(GetIndexData(GlobalVars.GlobalListEmployee[i]));
            }
            return IndexData;
        }
    }
}
