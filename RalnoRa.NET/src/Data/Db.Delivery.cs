/*
 * Routes delivery item and delivery region operations to the data-access object behind
 * CurrentDatabase. Item calls and the full region list go through MySqlConnection, which throws
 * NotSupportedException unless that object is a MySqlDA. The other region calls check for a
 * SqliteDA first and fall back to MySqlConnection. Under any other data-access type they therefore
 * throw the same exception.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// Static forwarders of the delivery business objects to the data layer of CurrentDatabase.
    /// Delivery items exist only in MySQL; delivery regions in both databases (listing them all only
    /// in MySQL).
    /// </summary>
    public static partial class Db
    {
        /// <summary>
        /// Connection() is called anew on each use, so the check follows whatever database
        /// CurrentDatabase holds at that moment.
        /// </summary>
        private static MySqlDA MySqlConnection()
        {
            MySqlDA da = CurrentDatabase.Connection() as MySqlDA;
            if (da == null)
                throw new NotSupportedException("Only the MySQL database holds this data");
            return da;
        }

        public static int DeliveryItemInsert(DeliveryItemBE entity)
        {
            return MySqlConnection().DeliveryItemInsert(entity);
        }

        public static int DeliveryItemUpdate(DeliveryItemBE entity)
        {
            return MySqlConnection().DeliveryItemUpdate(entity);
        }

        public static int DeliveryItemDelete(DeliveryItemBE entity)
        {
            return MySqlConnection().DeliveryItemDelete(entity);
        }

        public static DeliveryItemBE DeliveryItemSelect(string entityId)
        {
            return MySqlConnection().DeliveryItemSelect(entityId);
        }

        /// <summary>
        /// strSelect and strWhere are handed through unchanged; what they may contain is decided by
        /// MySqlDA.
        /// </summary>
        public static List<DeliveryItemBE> DeliveryItemSelectAll(string strSelect, string strWhere)
        {
            return MySqlConnection().DeliveryItemSelectAll(strSelect, strWhere);
        }

        public static int DeliveryRegionInsert(DeliveryRegionBE entity)
        {
            SqliteDA sqlite = CurrentDatabase.Connection() as SqliteDA;
            // A SQLite connection handles the call itself. Anything else goes to MySqlConnection,
            // which throws if the connection is not MySQL either.
            return sqlite != null ? sqlite.DeliveryRegionInsert(entity) : MySqlConnection().DeliveryRegionInsert(entity);
        }

        public static int DeliveryRegionUpdate(DeliveryRegionBE entity)
        {
            SqliteDA sqlite = CurrentDatabase.Connection() as SqliteDA;
            return sqlite != null ? sqlite.DeliveryRegionUpdate(entity) : MySqlConnection().DeliveryRegionUpdate(entity);
        }

        public static int DeliveryRegionDelete(DeliveryRegionBE entity)
        {
            SqliteDA sqlite = CurrentDatabase.Connection() as SqliteDA;
            return sqlite != null ? sqlite.DeliveryRegionDelete(entity) : MySqlConnection().DeliveryRegionDelete(entity);
        }

        public static DeliveryRegionBE DeliveryRegionSelect(int entityId)
        {
            SqliteDA sqlite = CurrentDatabase.Connection() as SqliteDA;
            return sqlite != null ? sqlite.DeliveryRegionSelect(entityId) : MySqlConnection().DeliveryRegionSelect(entityId);
        }

        public static List<DeliveryRegionBE> DeliveryRegionSelectAll()
        {
            // Listing all regions has no SQLite branch. Under SQLite this call throws
            // NotSupportedException, even though the other region calls work.
            return MySqlConnection().DeliveryRegionSelectAll();
        }
    }
}
