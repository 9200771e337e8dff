using System;
using System.Collections.Generic;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The series of discounts by points (table SeriesDiscount): each names a range of series and
    /// the consumption it applies to.
    /// </summary>
    public class SeriesDiscountProvider
    {
        private readonly DbUniversal _currentDb;

        public SeriesDiscountProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public SeriesDiscountProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<SeriesDiscount> GetAll()
        {
            return DataRowMapper.FillAll<SeriesDiscount>(_currentDb.GetDataTable("SELECT * FROM SeriesDiscount ORDER BY Id;"));
        }
    }
}
