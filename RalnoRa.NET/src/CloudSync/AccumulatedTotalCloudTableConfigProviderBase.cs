/*
 * Configures sync for accumulated-total tables, whose rows are chosen through matching entries in
 * the cloudaccsync table rather than by comparing stamps. Because CustomQuery is set, the manager
 * only fills its <<WHERE>> and <<LIMIT>> placeholders. Parameters binds this terminal's value to
 * @p_terminal. Per-entity members return null, an empty string or false, and sync counts come from
 * the query built by AccumulatedTotalProvider.GetSyncStatusQuery.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.Data.Providers;

namespace RalnoRa.CloudSync
{
    public abstract class AccumulatedTotalCloudTableConfigProviderBase<T> : ICloudTableConfigProvider
    {
        #region Abstract Members
        public abstract String TableName { get; }
        public abstract String TypeName { get; }
        #endregion

        #region Interface Implementation
        public String[] WhereClauses => new String[] { };
        public String OrderBy => "SyncDate DESC";

        public System.Data.IDbDataParameter[] Parameters
        {
            get
            {
                // A new array is built on every read, from Db.CurrentDatabase and the terminal set
                // in the ini file.
                return new System.Data.Common.DbParameter[] { Db.CurrentDatabase.CreateParameter("@p_terminal", Utils.IniFile.Terminal) };
            }
        }
        public List<TableRelation> TableRelations => new List<TableRelation>();

        public string CustomQuery
        {
            get
            {
                // A row qualifies when a cloudaccsync entry shares its SyncDate, names this table
                // as EntityType, belongs to this terminal and expires later than one hour ago;
                // ordering becomes sync.SyncDate DESC.
                return
                @"
                SELECT * FROM " + TableName + @"
                    INNER JOIN cloudaccsync AS sync
                        ON sync.SyncDate = " + TableName + @".SyncDate
                WHERE sync.ExclusiveTerminal = @p_terminal AND sync.ExpiryDate > date_sub(now(), interval 1 hour) AND sync.EntityType = '" + TableName + @"' <<WHERE>>
                ORDER BY sync." + OrderBy +
                @"
                <<LIMIT>>;";
            }
        }


        public String SyncCollumnName => "SyncStamp";

        public Tuple<string, object>[] GetDeleteEntityKeyValues(Object entity)
        {
            return null;
        }

        public Tuple<string, System.Data.IDbDataParameter[]> GetSingleEntityParameters(Object entity)
        {
            return null;
        }

        public string GetResetCloudSyncStampQuery()
        {
            return String.Empty;
        }

        public Tuple<Int32, Int32> GetCloudSyncStatus(DbUniversal database)
        {
            var query = AccumulatedTotalProvider.GetSyncStatusQuery(TableName);

            var status = database.GetDataRow(query);

            Tuple<Int32, Int32> result;

            if (status != null)
            {
                // NULL counts read as 0, and no row at all gives (0, 0).
                result = new Tuple<Int32, Int32>(!status.IsNull("Sync") ? Convert.ToInt32(status["Sync"].ToString()) : 0,
                                                    !status.IsNull("NotSync") ? Convert.ToInt32(status["NotSync"].ToString()) : 0);

            }
            else
            {
                result = new Tuple<Int32, Int32>(0, 0);
            }

            return result;
        }

        public bool UpdateCloudSyncStamp(CloudSyncTable entity, List<Object> values, DbUniversal databse)
        {
            // Reports false without writing anything.
            return false;
        }                
        #endregion
    }
}
