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
    /// Sales campaigns (table Promo); each campaign is read as the promotion it is.
    /// </summary>
    public class CampaignProvider
    {
        private readonly DbUniversal _currentDb;

        public CampaignProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public CampaignProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<Campaign> GetAll()
        {
            return DataRowMapper.FillAll<SalesPromoBE>(_currentDb.GetDataTable("SELECT * FROM Promo ORDER BY Id;")).Cast<Campaign>().ToList();
        }
    }
}
