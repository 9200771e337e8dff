/*
 * Builds a dictionary of item attributes keyed by Id, with each attribute's values attached. It
 * runs two queries, one on ItemAttribute and one on ItemAttributeValue, and joins them in memory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Item attributes (table ItemAttribute) with their values (table ItemAttributeValue), by attribute id.
    /// </summary>
    public class ItemAttributeProvider
    {
        private readonly DbUniversal _currentDb;

        public ItemAttributeProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemAttributeProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public Dictionary<int, ItemAttribute> GetDictionary()
        {
            // ToDictionary throws if two attributes share an Id.
            var attributes = DataRowMapper.FillAll<ItemAttribute>(_currentDb.GetDataTable("SELECT * FROM ItemAttribute ORDER BY Id;")).ToDictionary(x => x.Id);
            // The aliases rename ItemAttribute_Id and AttributeOrder to ItemAttributeId and Order
            // (quoted, since Order is an SQL keyword), so the columns line up with the
            // ItemAttributeValue properties.
            var values = _currentDb.GetDataTable("SELECT Id, ItemAttribute_Id AS ItemAttributeId, Value, AttributeOrder AS `Order`, Tag FROM ItemAttributeValue ORDER BY ItemAttribute_Id, AttributeOrder;");
            foreach (var value in DataRowMapper.FillAll<ItemAttributeValue>(values))
            {
                ItemAttribute attribute;
                // A value whose attribute Id is not in the dictionary is dropped. Because the rows
                // are sorted by attribute and AttributeOrder, each attribute's values are added in
                // AttributeOrder order.
                if (attributes.TryGetValue(value.ItemAttributeId, out attribute))
                    attribute.Values.Add(value);
            }
            return attributes;
        }
    }
}
