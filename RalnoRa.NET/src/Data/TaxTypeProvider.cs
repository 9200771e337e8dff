/*
 * Reads the tax types of XConfigTaxesTypes through DataRowMapper, using the shared current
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
    /// Tax types (table XConfigTaxesTypes).
    /// </summary>
    public class TaxTypeProvider
    {
        private readonly DbUniversal _currentDb;

        public TaxTypeProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public TaxTypeProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Returns every tax type, ordered by KeyId rather than by a row Id. DataRowMapper.FillAll
        /// maps the columns.
        /// </summary>
        public List<XConfigTaxTypeBE> GetAll()
        {
            return DataRowMapper.FillAll<XConfigTaxTypeBE>(_currentDb.GetDataTable("SELECT * FROM XConfigTaxesTypes ORDER BY KeyId;"));
        }
    }
}
