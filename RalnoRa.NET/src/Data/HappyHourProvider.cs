using System;
using System.Collections.Generic;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The periods with special prices (table HappyHour: dates, hours, terminal range, price).
    /// </summary>
    public class HappyHourProvider
    {
        private readonly DbUniversal _currentDb;

        public HappyHourProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public HappyHourProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<HappyHour> GetAll()
        {
            return DataRowMapper.FillAll<HappyHour>(_currentDb.GetDataTable("SELECT * FROM HappyHour ORDER BY Id;"));
        }
    }
}
