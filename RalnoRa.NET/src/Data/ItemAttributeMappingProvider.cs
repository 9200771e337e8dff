/*
 * Reads ItemAttributeMapping rows into ItemAttributeMapping objects, either all of them or those
 * of one item, through Db.CurrentDatabase or a given DbUniversal.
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
    /// Which attribute values each item is sold with (table ItemAttributeMapping).
    /// </summary>
    public class ItemAttributeMappingProvider
    {
        private readonly DbUniversal _currentDb;

        public ItemAttributeMappingProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemAttributeMappingProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<ItemAttributeMapping> GetAll()
        {
            // Sorting by item, then AttributeOrder and ValueOrder, keeps each item's rows
            // together, with attributes and their values in their set order.
            return DataRowMapper.FillAll<ItemAttributeMapping>(_currentDb.GetDataTable("SELECT * FROM ItemAttributeMapping ORDER BY ItemKeyId, AttributeOrder, ValueOrder;"));
        }

        public List<ItemAttributeMapping> GetForItem(string itemKeyId)
        {
            // Uses the same order as GetAll, minus the item key; the item key is bound as a
            // parameter.
            return DataRowMapper.FillAll<ItemAttributeMapping>(_currentDb.GetDataTable("SELECT * FROM ItemAttributeMapping WHERE ItemKeyId = @p_itemKeyId ORDER BY AttributeOrder, ValueOrder;",
                _currentDb.CreateParameter("@p_itemKeyId", itemKeyId)));
        }
    }
}
