/*
 * Loads every component row of the composite items, mapped to CompositeDetail by DataRowMapper.
 * Rows are grouped by the composite item's ItemKeyId and ordered within each group by Ordering.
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
    /// Components of composite items (table CompositeDetail).
    /// </summary>
    public class CompositeDetailProvider
    {
        /// <summary>
        /// The database the query runs on, fixed by the constructor.
        /// </summary>
        private readonly DbUniversal _currentDb;

        public CompositeDetailProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public CompositeDetailProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<CompositeDetail> GetAll()
        {
            return DataRowMapper.FillAll<CompositeDetail>(_currentDb.GetDataTable("SELECT * FROM CompositeDetail ORDER BY ItemKeyId, Ordering;"));
        }
    }
}
