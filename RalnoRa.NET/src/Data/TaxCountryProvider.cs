/*
 * Reads the country rows of XConfigCountries through DataRowMapper, using the shared current
 * database unless the constructor is given another handle.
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
    /// Countries (table XConfigCountries).
    /// </summary>
    public class TaxCountryProvider
    {
        private readonly DbUniversal _currentDb;

        public TaxCountryProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public TaxCountryProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Returns every country, ordered by Id. DataRowMapper.FillAll maps the columns to
        /// properties.
        /// </summary>
        public List<XConfigCountryBE> GetAll()
        {
            return DataRowMapper.FillAll<XConfigCountryBE>(_currentDb.GetDataTable("SELECT * FROM XConfigCountries ORDER BY Id;"));
        }
    }
}
