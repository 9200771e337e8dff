/*
 * Counts how many item rows match their cloud sync stamp and loads every item as an entity list.
 * GetAll chooses the loading path from the configured database type: SQLite reads through a data
 * reader, and every other type reads through a data table. The overload lets the caller choose the
 * path. The data-table path loads item categories once and passes them, with the eCommerce license
 * flag, to the row mapper for each row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.License;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class ItemProvider : IEntityProvider<ItemBE>, IEntityProvider<ItemBE, string>
    {
        /// <summary>
        /// Returns the eComm Sync status
        /// </summary>
        /// <returns>Item1 = Sync'd and Item2= NotSync'd</returns>
        public Tuple<int, int> GetCloudSyncStatus()
        {
            // A null CloudSyncStamp counts only toward NotSync, because SyncStamp = NULL is never
            // true in SQL. A null ItemType is treated as 0, so those items are counted; only type
            // 8 is excluded.
            var query = @"select
                sum(case when SyncStamp = CloudSyncStamp THEN 1 ELSE 0 END) AS Sync,
                sum(case when SyncStamp != CloudSyncStamp or cloudsyncstamp is null THEN 1 ELSE 0 END) as NotSync
            from items
            where ifnull(items.ItemType, 0) != 8;";
            var dr = _currentDb.GetDataRow(query);
            if (dr != null)
            {
                // SUM yields NULL when no rows match, so each null column becomes 0. An empty
                // items table therefore gives (0, 0).
                return new Tuple<int, int>(dr.IsNull("Sync") ? 0 : Convert.ToInt32(dr["Sync"].ToString()),
                    dr.IsNull("NotSync") ? 0 : Convert.ToInt32(dr["NotSync"].ToString()));
            }

            // A missing result row also reports (0, 0).
            return new Tuple<int, int>(0, 0);
        }

        /// <summary>
        /// Returns all the items.
        /// </summary>
        /// <returns>List of all the item entity objects</returns>
        public List<ItemBE> GetAll()
        {
            if (IniFile.DbType == (int)IniFile.DatabaseType.SQLite)
                return GetAllWithDataReader();
            else
                return GetAllWithDataTable();
        }

        /// <summary>
        /// Returns all the items depends on <em>false</em> or <em>true</em> value of useDataTable parameter.
        /// </summary>
        /// <param name="useDataTable">Bool value</param>
        /// <returns>List of all the item entity objects</returns>
        public List<ItemBE> GetAll(bool useDataTable)
        {
            if (useDataTable)
                return GetAllWithDataTable();
            else
                return GetAllWithDataReader();
        }

        private List<ItemBE> GetAllWithDataTable()
        {
            try
            {
                string query = this.GetSelectQuery(null, "order by items.id;");
                List<ItemBE> items = new List<ItemBE>();

                ItemCategoriesProvider provider = new ItemCategoriesProvider(this._currentDb);
                ItemBE currentItem;

                // The categories are fetched once here and shared by every row mapped below.
                var itemCategories = provider.GetItemCategories();

                using (var itemsDataTable = this._currentDb.GetDataTable(query))
                {
                    for (int i = 0; i < itemsDataTable.Rows.Count; i++)
                    {
                        currentItem = this.GetFromDataRow(itemsDataTable.Rows[i], itemCategories, XDLicence.IsModuleActive(LicenseModules.eCommerce), false, false);
                        items.Add(currentItem);
                    }
                }

                return items;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Any failure is logged and null is returned instead of a partial list, so callers
                // must check for null.
                return null;
            }
        }
    }
}
