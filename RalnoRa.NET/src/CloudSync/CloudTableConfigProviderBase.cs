/*
 * Default sync configuration for tables holding SyncStamp and CloudSyncStamp, where a row counts
 * as synced when the two are equal. Subclasses name the table and type and supply per-entity keys;
 * the other members can be overridden. With CustomQuery and Parameters null the manager generates
 * the query itself, and each read of TableRelations gives a new empty list.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.Data.Providers;

namespace RalnoRa.CloudSync
{
    public abstract class CloudTableConfigProviderBase<T> : ICloudTableConfigProvider
    {
        #region Abstract Members
        public abstract String TableName { get; }
        public abstract String TypeName { get; }

        public abstract System.Tuple<String, System.Data.IDbDataParameter[]> GetSingleEntityParameters(Object entity);
        public abstract System.Tuple<String, Object>[] GetDeleteEntityKeyValues(Object entity);
        #endregion


        #region Virtual Members
        public virtual String[] WhereClauses => new String[] { };
        public virtual String OrderBy => "SyncStamp DESC";

        public virtual String SyncCollumnName => "SyncStamp";

        public virtual String CustomQuery { get; }

        public virtual System.Data.IDbDataParameter[] Parameters => null;

        public virtual List<TableRelation> TableRelations => new List<TableRelation>();

        public virtual string GetResetCloudSyncStampQuery()
        {
            // Resets the cloud stamp for rows whose SyncStamp lies in the inclusive @p_startDate
            // to @p_endDate range; the caller binds both.
            return @"UPDATE " + TableName + @" SET cloudsyncstamp = Date(0)
                        WHERE SyncStamp >= @p_startDate
                            AND SyncStamp <= @p_endDate;";
        }

        public virtual Tuple<Int32, Int32> GetCloudSyncStatus(DbUniversal database)
        {
            // Sync counts rows with equal stamps, and NotSync counts those that differ or lack a
            // cloud stamp. SUM over an empty table gives NULL, which the checks below turn into 0.
            var query =
            @"select
                sum(case when SyncStamp = CloudSyncStamp THEN 1 ELSE 0 END) AS Sync,
                sum(case when SyncStamp != CloudSyncStamp or cloudsyncstamp is null THEN 1 ELSE 0 END) as NotSync
            from " + TableName + ";";

            var status = database.GetDataRow(query);

            Tuple<Int32, Int32> result;

            if (status != null)
            {
                result =  new Tuple<Int32, Int32>(!status.IsNull("Sync") ? Convert.ToInt32(status["Sync"].ToString()) : 0,
                                                    !status.IsNull("NotSync") ? Convert.ToInt32(status["NotSync"].ToString()) : 0);  

            }
            else
            {
                result = new Tuple<Int32, Int32>(0, 0);
            }

            return result;
        }

        public virtual bool UpdateCloudSyncStamp(CloudSyncTable entity, List<Object> values, DbUniversal database)
        {
            // values must follow the column order and hold the Id as an Int32, or the cast throws;
            // the update itself is left to CloudEntitiesSyncProvider for this row's SyncStamp.
            Int32 idIndex = entity.Columns.IndexOf("Id");
            Int32 id = (Int32)values[idIndex];

            CloudEntitiesSyncProvider provider = new CloudEntitiesSyncProvider(database);

            var table = TableName;
            var column = "SyncStamp";
            var whereClause = "Where Id = @p_id";
            var parameters = new System.Data.IDbDataParameter[] { database.CreateParameter("@p_id", id) };

            return provider.UpdateCloudSyncStamp(table, column, whereClause, parameters);
        }

        #endregion
    }
}
