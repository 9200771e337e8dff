/*
 * Loads every batch type into a dictionary keyed by Id, building each BatchType from its row
 * through DataRowMapper.FillAll.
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
    /// Batch types (table BatchType).
    /// </summary>
    public class BatchTypeProvider
    {
        private readonly DbUniversal _currentDb;

        public BatchTypeProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public BatchTypeProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public Dictionary<int, BatchType> GetDictionary()
        {
            // The MovementSugestion column is also selected under the alias MovementSuggestion.
            // ToDictionary throws if two rows share an Id.
            var table = _currentDb.GetDataTable("SELECT *, MovementSugestion AS MovementSuggestion FROM BatchType ORDER BY Id;");
            return DataRowMapper.FillAll<BatchType>(table).ToDictionary(x => x.Id);
        }
    }
}
