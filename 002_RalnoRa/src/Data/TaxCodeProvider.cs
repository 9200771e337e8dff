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
    /// Tax codes of each tax type (table XConfigTaxesCodes).
    /// </summary>
    public class TaxCodeProvider
    {
        private readonly DbUniversal _currentDb;

        public TaxCodeProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public TaxCodeProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<XConfigTaxCodeBE> GetAll()
        {
            return DataRowMapper.FillAll<XConfigTaxCodeBE>(_currentDb.GetDataTable("SELECT * FROM XConfigTaxesCodes ORDER BY TypeKeyId, KeyId;"));
        }
    }
}
