/*
 * Reads the tax regions of XConfigRegions through DataRowMapper, using the shared current database
 * unless the constructor is given another handle.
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
    /// Tax regions (table XConfigRegions).
    /// </summary>
    public class TaxRegionProvider
    {
        private readonly DbUniversal _currentDb;

        public TaxRegionProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public TaxRegionProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Returns every region, ordered by Id. DataRowMapper.FillAll maps the columns to
        /// properties.
        /// </summary>
        public List<XConfigRegionBE> GetAll()
        {
            return DataRowMapper.FillAll<XConfigRegionBE>(_currentDb.GetDataTable("SELECT * FROM XConfigRegions ORDER BY Id;"));
        }
    }
}
