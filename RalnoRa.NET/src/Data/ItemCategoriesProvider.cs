/*
 * Reads item categories from the database in two shapes. GetItemCategories joins each item's
 * category references to the categories and groups them into one map per item key, keyed by
 * category id. GetAll lists every category sorted by description. Both build plain ItemCategories
 * objects from the rows and use the database the instance was built with.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    /// <summary>
    /// Item categories (table ItemCategories) and the categories of each item
    /// (ItemCategoriesReference). It stands in RalnoRa.Data.Providers, where the reports look for it.
    /// </summary>
    public class ItemCategoriesProvider
    {
        /// <summary>
        /// A constructor sets this once. The parameterless constructor takes Db.CurrentDatabase at
        /// construction, so a later change to it does not reach an instance that already exists.
        /// </summary>
        private readonly DbUniversal _currentDb;

        public ItemCategoriesProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public ItemCategoriesProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// For each item key, its categories by id.
        /// </summary>
        public Dictionary<string, Dictionary<int, ItemCategories>> GetItemCategories()
        {
            var result = new Dictionary<string, Dictionary<int, ItemCategories>>();
            var table = _currentDb.GetDataTable(@"SELECT r.ItemKeyId, c.Id, c.Description FROM ItemCategoriesReference r
                                                  INNER JOIN ItemCategories c ON c.Id = r.ItemCategoriesId ORDER BY r.ItemKeyId, c.Id;");
            foreach (DataRow row in table.Rows)
            {
                var keyId = row["ItemKeyId"].ToString();
                Dictionary<int, ItemCategories> categories;
                // An item's inner map is created the first time its key shows up. The ORDER BY
                // keeps an item's rows together, but the grouping works in any row order.
                if (!result.TryGetValue(keyId, out categories))
                    result.Add(keyId, categories = new Dictionary<int, ItemCategories>());
                var category = new ItemCategories { Id = Convert.ToInt32(row["Id"]), Description = row["Description"].ToString() };
                // The indexer, not Add, stores the category, so a repeated category id for the
                // same item keeps the last row instead of throwing.
                categories[category.Id] = category;
            }
            return result;
        }

        /// <summary>
        /// Every category, by description.
        /// </summary>
        public List<ItemCategories> GetAll()
        {
            var result = new List<ItemCategories>();
            foreach (DataRow row in _currentDb.GetDataTable("SELECT Id, Description FROM ItemCategories ORDER BY Description;").Rows)
            {
                result.Add(new ItemCategories { Id = Convert.ToInt32(row["Id"]), Description = row["Description"].ToString() });
            }
            return result;
        }
    }
}
