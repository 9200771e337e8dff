using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The cost price changes that purchase lines caused (table ItemCostChanges): one row per
    /// document line with the cost before the line and the cost it brought.
    /// </summary>
    public class ItemCostChangesProvider
    {
        private readonly DbUniversal _currentDb;

        public ItemCostChangesProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemCostChangesProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Records the change of one line; a change already stored for the line is replaced.
        /// </summary>
        public void Save(string documentGuid, string detailGuid, decimal previousCostPrice, decimal currentCostPrice)
        {
            DbParameter[] parameters =
            {
                _currentDb.CreateParameter("@p_documentGuid", documentGuid),
                _currentDb.CreateParameter("@p_detailGuid", detailGuid),
                _currentDb.CreateParameter("@p_previousCostPrice", previousCostPrice),
                _currentDb.CreateParameter("@p_currentCostPrice", currentCostPrice)
            };

            _currentDb.ExecuteCommand(@"REPLACE INTO ItemCostChanges (DocumentGuid, DetailGuid, PreviousCostPrice, CurrentCostPrice)
                                        VALUES (@p_documentGuid, @p_detailGuid, @p_previousCostPrice, @p_currentCostPrice);", parameters);
        }

        /// <summary>
        /// The stored changes of the document keyed by line Guid: Item1 the cost before the line,
        /// Item2 the cost the line brought. A NULL price reads as 0.
        /// </summary>
        public Dictionary<string, Tuple<decimal, decimal>> GetCostPricesFromDocument(string documentGuid)
        {
            Dictionary<string, Tuple<decimal, decimal>> prices = new Dictionary<string, Tuple<decimal, decimal>>(StringComparer.OrdinalIgnoreCase);
            DbParameter[] parameters = { _currentDb.CreateParameter("@p_documentGuid", documentGuid) };

            DataTable dt = _currentDb.GetDataTable("SELECT DetailGuid, PreviousCostPrice, CurrentCostPrice FROM ItemCostChanges WHERE DocumentGuid = @p_documentGuid;", parameters);
            foreach (DataRow row in dt.Rows)
            {
                decimal previous = row.IsNull("PreviousCostPrice") ? 0 : Convert.ToDecimal(row["PreviousCostPrice"]);
                decimal current = row.IsNull("CurrentCostPrice") ? 0 : Convert.ToDecimal(row["CurrentCostPrice"]);
                prices[row["DetailGuid"].ToString()] = Tuple.Create(previous, current);
            }

            return prices;
        }

        /// <summary>
        /// Removes every change stored for the document.
        /// </summary>
        public int DeleteFromDocument(string documentGuid)
        {
            DbParameter[] parameters = { _currentDb.CreateParameter("@p_documentGuid", documentGuid) };

            return _currentDb.ExecuteCommand("DELETE FROM ItemCostChanges WHERE DocumentGuid = @p_documentGuid;", parameters);
        }
    }
}
