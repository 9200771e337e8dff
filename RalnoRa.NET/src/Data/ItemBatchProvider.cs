using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// Batches of items (table ItemBatch); a batch is one KeyId of an item and attribute code.
    /// With loadBatchType each batch also gets its BatchType object, besides BatchTypeId.
    /// </summary>
    public class ItemBatchProvider
    {
        private readonly DbUniversal _currentDb;
        private readonly bool _loadBatchType;

        public ItemBatchProvider(bool loadBatchType)
            : this(Db.CurrentDatabase, loadBatchType)
        {
        }

        public ItemBatchProvider(DbUniversal context, bool loadBatchType)
        {
            _currentDb = context;
            _loadBatchType = loadBatchType;
        }

        private const string SelectBatches = "SELECT Guid, KeyId, ItemKeyId, AttributeCode, ExpirationDate, ProductionDate, BatchTypeId, SystemEntryDate FROM ItemBatch ";

        /// <summary>
        /// The batch with this Guid (given as text), or null when there is none.
        /// </summary>
        public ItemBatch Get(string guid)
        {
            List<ItemBatch> batches = GetFromDataTable(_currentDb.GetDataTable(SelectBatches + "WHERE Guid = @p_guid;", _currentDb.CreateParameter("@p_guid", guid)));

            return batches.Count > 0 ? batches[0] : null;
        }

        public List<ItemBatch> GetAll()
        {
            return GetFromDataTable(_currentDb.GetDataTable(SelectBatches + "ORDER BY ItemKeyId, KeyId;"));
        }

        /// <summary>
        /// The batches of one item, whatever their attribute code.
        /// </summary>
        public List<ItemBatch> GetAll(string itemKeyId)
        {
            return GetFromDataTable(_currentDb.GetDataTable(SelectBatches + "WHERE ItemKeyId = @p_itemKeyId ORDER BY KeyId;",
                _currentDb.CreateParameter("@p_itemKeyId", itemKeyId)));
        }

        /// <summary>
        /// The batches of one item and attribute code ("" for an item without attributes).
        /// </summary>
        public List<ItemBatch> GetAll(string itemKeyId, string attributeCode)
        {
            return GetFromDataTable(_currentDb.GetDataTable(SelectBatches + "WHERE ItemKeyId = @p_itemKeyId AND AttributeCode = @p_attributeCode ORDER BY KeyId;",
                _currentDb.CreateParameter("@p_itemKeyId", itemKeyId),
                _currentDb.CreateParameter("@p_attributeCode", attributeCode ?? string.Empty)));
        }

        private List<ItemBatch> GetFromDataTable(DataTable table)
        {
            List<ItemBatch> batches = DataRowMapper.FillAll<ItemBatch>(table);

            if (_loadBatchType && batches.Count > 0)
            {
                Dictionary<int, BatchType> batchTypes = new BatchTypeProvider(_currentDb).GetDictionary();
                foreach (ItemBatch batch in batches)
                {
                    BatchType batchType;
                    if (batchTypes.TryGetValue(batch.BatchTypeId, out batchType))
                        batch.BatchType = batchType;
                }
            }

            return batches;
        }
    }
}
