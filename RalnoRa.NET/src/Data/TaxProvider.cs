/*
 * Reads the rows of XConfigTaxes through DataRowMapper, using the shared current database unless
 * the constructor is given another handle.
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
    /// Taxes (table XConfigTaxes).
    /// </summary>
    public class TaxProvider
    {
        private readonly DbUniversal _currentDb;

        public TaxProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public TaxProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Returns every tax, ordered by Id. DataRowMapper.FillAll maps the columns to properties.
        /// </summary>
        public List<XConfigTaxesBE> GetAll()
        {
            return DataRowMapper.FillAll<XConfigTaxesBE>(_currentDb.GetDataTable("SELECT * FROM XConfigTaxes ORDER BY Id;"));
        }
    }
}
