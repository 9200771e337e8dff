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
    /// Which tax applies to a tax code and type in a region (table XConfigTaxesGroups).
    /// </summary>
    public class TaxGroupProvider
    {
        private readonly DbUniversal _currentDb;

        public TaxGroupProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public TaxGroupProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<XConfigTaxGroupBE> GetAll()
        {
            return DataRowMapper.FillAll<XConfigTaxGroupBE>(_currentDb.GetDataTable("SELECT * FROM XConfigTaxesGroups ORDER BY RegionId, TaxCodeKeyId, TaxTypeKeyId;"));
        }
    }
}
