/*
 * Reads the warehouse rows from the database this provider was built with and maps each one to a
 * WarehouseBE through DataRowMapper.FillAll.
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
    /// Warehouses (table XConfigWarehouses).
    /// </summary>
    public class WarehouseProvider
    {
        private readonly DbUniversal _currentDb;

        public WarehouseProvider()
        {
            // Takes the database that is current at construction; the field is readonly, so every
            // later call keeps using that one.
            _currentDb = Db.CurrentDatabase;
        }

        public WarehouseProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<WarehouseBE> GetAll()
        {
            return DataRowMapper.FillAll<WarehouseBE>(_currentDb.GetDataTable("SELECT * FROM XConfigWarehouses ORDER BY Id;"));
        }
    }
}
