/*
 * Lists every ItemContractDetail row ordered by item key, mapped by DataRowMapper. A database
 * without the table gets an empty list and no query is run.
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
    /// What contract items cover (table ItemContractDetail); databases without the table have none.
    /// </summary>
    public class ItemContractDetailProvider
    {
        private readonly DbUniversal _currentDb;

        public ItemContractDetailProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemContractDetailProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<ItemContractDetail> GetAll()
        {
            // The table check runs on each call, so a database that gains the table later is read
            // without a new instance.
            if (!_currentDb.TableExists("ItemContractDetail"))
                return new List<ItemContractDetail>();
            return DataRowMapper.FillAll<ItemContractDetail>(_currentDb.GetDataTable("SELECT * FROM ItemContractDetail ORDER BY ItemKeyId;"));
        }
    }
}
