/*
 * Loads every Promo row as a SalesPromoBE, then runs one query per campaign to fetch its
 * PromoObject rows. That query renames IdObject and ObjectType to the Id and Type that PromoObject
 * is filled from. The result is returned typed as Campaign.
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
    /// Sales campaigns (table Promo); each campaign is read as the promotion it is, with what it
    /// discounts (table PromoObject).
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
            var table = _currentDb.GetDataTable("SELECT * FROM Promo ORDER BY Id;");
            var campaigns = DataRowMapper.FillAll<SalesPromoBE>(table);
            // campaigns[i] is matched to table.Rows[i] by position, so this relies on FillAll
            // returning one object per row, in row order.
            for (int i = 0; i < campaigns.Count; i++)
                campaigns[i].PromoItems = DataRowMapper.FillAll<PromoObject>(_currentDb.GetDataTable("SELECT IdObject AS Id, ObjectType AS Type, Percentage FROM PromoObject WHERE IdPromo = @p_id;",
                    _currentDb.CreateParameter("@p_id", table.Rows[i]["Id"])));
            return campaigns.Cast<Campaign>().ToList();
        }
    }
}
