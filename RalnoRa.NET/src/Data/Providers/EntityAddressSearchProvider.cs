/*
 * Turns the addresses held in GlobalVars.GlobalListAllEntityAddresses into EntityIndexData records
 * for a Lucene search index. It also maps search hits back to those same in-memory objects. The
 * numeric address Id, written as a string, is the key both ways: GetIndexData stores it,
 * GetEntityId produces it, and ConvertToEntity parses it back and looks it up in the global list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework.Search;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    public class EntityAddressSearchProvider : ILuceneSearchEntityProvider
    {
        public Type Id => typeof(EntityAddress);

        public bool BuildOnStartup => true;

        public object ConvertToEntity(EntityIndexData Values)
        {
            // A non-numeric id such as "abc" gives null without searching. A numeric id with no
            // matching address also gives null, after FirstOrDefault scans the whole list.
            if (int.TryParse(Values.Id, out int addressId))
                return GlobalVars.GlobalListAllEntityAddresses.FirstOrDefault(x => x.Id == addressId);
            else
                return null;
        }

        public string GetEntityId(object entity)
        {
            // Anything that is not an EntityAddress, including null, yields null rather than
            // throwing.
            return (entity as EntityAddress)?.Id.ToString();
        }

        public EntityIndexData GetIndexData(object Entity)
        {
            return GetIndexData(Entity as EntityAddress);
        }

        private EntityIndexData GetIndexData(EntityAddress value)
        {
            if (value == null)
                return null;

            // The entry keys on the same Id string that ConvertToEntity later parses. Each field
            // below goes in under a fixed name only when it has text.
            var indexData = new EntityIndexData(value.Id.ToString());
            AddIndexData(indexData, "AddressLine1", value.AddressLine1);
            AddIndexData(indexData, "AddressLine2", value.AddressLine2);
            AddIndexData(indexData, "PortNumber", value.PortNumber);
            AddIndexData(indexData, "Complement", value.Complement);
            AddIndexData(indexData, "Neighborhood", value.Neighborhood);
            AddIndexData(indexData, "Reference", value.Reference);
            AddIndexData(indexData, "State", value.State);
            AddIndexData(indexData, "DeliveryRegionId", value.DeliveryRegionId.ToString());
            AddIndexData(indexData, "PostalCode", value.PostalCode);
            AddIndexData(indexData, "AddressType", value.AddressType.ToString());
            AddIndexData(indexData, "City", value.City);
            AddIndexData(indexData, "Country", value.Country);

            return indexData;
        }

        private void AddIndexData(EntityIndexData IndexData, string FieldName, string FieldValue)
        {
            // Null and empty values are dropped, so an address with no Complement has no
            // Complement field in the index.
            if (!string.IsNullOrEmpty(FieldValue))
                IndexData.Fields.Add(new IndexField(FieldName, FieldValue));
        }

        public List<EntityIndexData> GetIndexData()
        {
            var indexDatas = new List<EntityIndexData>();
            EntityIndexData indexData = null;
            // One entry per list element, in list order. A null element adds a null entry, because
            // the private overload returns null for it.
            for (int i = 0; i < GlobalVars.GlobalListAllEntityAddresses.Count; i++)
            {
                indexData = GetIndexData(GlobalVars.GlobalListAllEntityAddresses[i]);
                indexDatas.Add(indexData);
            }

            return indexDatas;
        }
    }
}
