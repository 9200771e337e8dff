/*
 * Cancelled headers are selected with one child query for their bodies. Status is counted with an
 * inline SUM, and marking as synced writes SyncStamp by Guid. The interface members are declared
 * directly instead of being overridden. The manager emits the header statement first and the body
 * statement second, so the body rows are read from result set 1.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Framework;

namespace RalnoRa.CloudSync
{
    /// <summary>
    /// Sends cancelled sales documents as deletions, with the canceled body rows as children joined
    /// by DocumentGuid.
    /// </summary>
    [CloudSyncConfigMapping(typeof(SalesDocument), true, false, DataOperations.Delete)]
    public class DocumentsCanceledCloudTableConfigProvider : DocumentsCloudTableConfigProviderBase, ICloudTableConfigProvider
    {
        #region Implementation

        public String TableName => "DocHeadersCanceled";

        public String TypeName => "SalesDocument_Delete";

        /// <summary>
        /// Ascending, unlike the active documents provider, so under a limit the oldest closed
        /// documents go first.
        /// </summary>
        public String OrderBy => "CloseDate";

        /// <summary>
        /// A new list is built on every read. The manager reads it several times and matches
        /// relations by table names, not by reference.
        /// </summary>
        public List<TableRelation> TableRelations
            => new List<TableRelation>()
            {
                new TableRelation()
                {
                    // Here the child's type name is the same as its table name.
                    TypeName = "DocBodysCanceled",
                    OriginTypeName = TypeName,
                    OriginTable = TableName,
                    DestinationTable = "DocBodysCanceled",
                    OriginColumns = new List<String> { "Guid" },
                    DestinationColumns = new List<string> { "DocumentGuid" }
                }
            };

        /// <summary>
        /// This member is not read anywhere in the shown code. Filtering goes through WhereClauses
        /// from the base class.
        /// </summary>
        public String WhereClause { get; }

        public String GetResetCloudSyncStampQuery()
        {
            // Cancelled documents are reset by OSDate rather than by SyncStamp.
            return @"UPDATE docheaderscanceled SET cloudsyncstamp = Date(0)
                          WHERE OSDate >= @p_startDate
                              AND OSDate <= @p_endDate;";
        }

        public Tuple<Int32, Int32> GetCloudSyncStatus(DbUniversal database)
        {
            // Example: stamp pairs (5,5), (6,5) and (7,null) give Sync 1 and NotSync 2. The null
            // CloudSyncStamp is counted only by its IS NULL test.
            var query =
            @"select
                sum(case when SyncStamp = CloudSyncStamp THEN 1 ELSE 0 END) AS Sync,
                sum(case when SyncStamp != CloudSyncStamp or cloudsyncstamp is null THEN 1 ELSE 0 END) as NotSync
            from " + TableName + ";";

            var status = database.GetDataRow(query);

            Tuple<Int32, Int32> result;

            // On an empty table SUM yields NULL, which the IsNull checks turn into 0.
            if (status != null)
            {
                result = new Tuple<Int32, Int32>(!status.IsNull("Sync") ? Convert.ToInt32(status["Sync"].ToString()) : 0,
                                                    !status.IsNull("NotSync") ? Convert.ToInt32(status["NotSync"].ToString()) : 0);

            }
            else
            {
                result = new Tuple<Int32, Int32>(0, 0);
            }

            return result;
        }

        /// <summary>
        /// Guid is found by its position in Columns, and values is read at the same index.
        /// </summary>
        public bool UpdateCloudSyncStamp(CloudSyncTable entity, List<Object> values, DbUniversal database)
        {
            Int32 idIndex = entity.Columns.IndexOf("Guid");
            // The Guid column must hold a string value.
            String id = (String)values[idIndex];

            CloudEntitiesSyncProvider provider = new CloudEntitiesSyncProvider(database);

            var table = "Docheaderscanceled";
            var column = "SyncStamp";
            var whereClause = "Where Guid = @p_guid";
            var parameters = new System.Data.IDbDataParameter[] { database.CreateParameter("@p_guid", id) };

            return provider.UpdateCloudSyncStamp(table, column, whereClause, parameters);
        }
        #endregion
    }
}
