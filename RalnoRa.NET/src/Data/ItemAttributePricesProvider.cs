/*
 * Reads ItemAttributePrices rows into ItemAttributePrices objects with a hand-written mapper, and
 * writes only the purchase price pair of each item and attribute code. A row is keyed by ItemKeyId
 * plus ItemAttributeCode. Insert and update share PurchaseParameters, so both bind the same four
 * values. Reads also fill retail prices 1 to 5 from numbered columns, with a missing or null
 * column read as 0.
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
    /// Prices of items per combination of price attributes (table ItemAttributePrices).
    /// </summary>
    public class ItemAttributePricesProvider
    {
        private readonly DbUniversal _currentDb;

        public ItemAttributePricesProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemAttributePricesProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<ItemAttributePrices> GetAll()
        {
            return _currentDb.GetDataTable("SELECT * FROM ItemAttributePrices;").Rows.Cast<DataRow>().Select(FromRow).ToList();
        }

        public List<ItemAttributePrices> GetForItem(string itemKeyId)
        {
            return _currentDb.GetDataTable("SELECT * FROM ItemAttributePrices WHERE ItemKeyId = @p_itemKeyId;", _currentDb.CreateParameter("@p_itemKeyId", itemKeyId))
                .Rows.Cast<DataRow>().Select(FromRow).ToList();
        }

        /// <summary>
        /// Writes only the key and purchase columns; this statement does not set the retail price
        /// columns.
        /// </summary>
        public void InsertPurchasePrice(ItemAttributePrices prices)
        {
            _currentDb.ExecuteCommand(@"INSERT INTO ItemAttributePrices (ItemKeyId, ItemAttributeCode, PurchaseNetPrice, PurchaseTaxIncludedPrice)
                                        VALUES (@p_itemKeyId, @p_code, @p_net, @p_taxIncluded);", PurchaseParameters(prices));
        }

        public void UpdatePurchasePrice(ItemAttributePrices prices)
        {
            // Leaves the retail prices untouched and matches the row by item key and attribute
            // code.
            _currentDb.ExecuteCommand(@"UPDATE ItemAttributePrices SET PurchaseNetPrice = @p_net, PurchaseTaxIncludedPrice = @p_taxIncluded
                                        WHERE ItemKeyId = @p_itemKeyId AND ItemAttributeCode = @p_code;", PurchaseParameters(prices));
        }

        private IDbDataParameter[] PurchaseParameters(ItemAttributePrices prices)
        {
            // A null ItemAttributeCode is bound as "", so an item without attributes is keyed by
            // an empty code in both the insert and the update.
            return new IDbDataParameter[]
            {
                _currentDb.CreateParameter("@p_itemKeyId", prices.ItemKeyId),
                _currentDb.CreateParameter("@p_code", prices.ItemAttributeCode ?? string.Empty),
                _currentDb.CreateParameter("@p_net", prices.PurchasePrice.NetPrice),
                _currentDb.CreateParameter("@p_taxIncluded", prices.PurchasePrice.TaxIncludedPrice)
            };
        }

        private static ItemAttributePrices FromRow(DataRow row)
        {
            // ToString on the code turns a database NULL into "", which matches how
            // PurchaseParameters stores a null code.
            var prices = new ItemAttributePrices(row["ItemAttributeCode"].ToString())
            {
                ItemKeyId = row["ItemKeyId"].ToString(),
                PurchasePrice = new RalnoRa.Entities.CommonStructures.Price { NetPrice = Decimal(row, "PurchaseNetPrice"), TaxIncludedPrice = Decimal(row, "PurchaseTaxIncludedPrice") }
            };
            for (int line = 1; line <= 5; line++)
                prices.SetRetailPrice(line, new RalnoRa.Entities.CommonStructures.Price { NetPrice = Decimal(row, "NetPrice" + line), TaxIncludedPrice = Decimal(row, "TaxIncludedPrice" + line) });
            return prices;
        }

        private static decimal Decimal(DataRow row, string column)
        {
            // Returns 0m when the column is absent or NULL, so a table that lacks, say, NetPrice5
            // still loads; otherwise the value goes through Convert.ToDecimal.
            return row.Table.Columns.Contains(column) && !row.IsNull(column) ? Convert.ToDecimal(row[column]) : 0m;
        }
    }
}
