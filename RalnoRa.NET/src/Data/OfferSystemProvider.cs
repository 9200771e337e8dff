/*
 * Reads every offer row from XConfigOfferSystem as OfferBE objects, using either the current
 * database or one passed in.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The offers of the offer system (table XConfigOfferSystem).
    /// </summary>
    public class OfferSystemProvider
    {
        /// <summary>
        /// This field is set once in a constructor and used by every query.
        /// </summary>
        private readonly DbUniversal _currentDb;

        public OfferSystemProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public OfferSystemProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<OfferBE> GetAll()
        {
            // Ids come back in ascending order. An empty table gives whatever FillAll builds from
            // zero rows.
            return DataRowMapper.FillAll<OfferBE>(_currentDb.GetDataTable("SELECT * FROM XConfigOfferSystem ORDER BY Id;"));
        }
    }
}
