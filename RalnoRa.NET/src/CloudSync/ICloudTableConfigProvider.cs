using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Data;

namespace RalnoRa.CloudSync
{
    /// <summary>
    /// Describes how one table is read and stamped for cloud sync.
    /// </summary>
    public interface ICloudTableConfigProvider
    {
        string TypeName { get; }
        string TableName { get; }
        string OrderBy { get; }
        string[] WhereClauses { get; }
        string CustomQuery { get; }
        /// <summary>
        /// Used as the column name as spelled, so the misspelling must stay in sync with its
        /// callers.
        /// </summary>
        string SyncCollumnName { get; }
        IDbDataParameter[] Parameters { get; }

        List<TableRelation> TableRelations { get; }
        /// <summary>
        /// Returns a query fragment paired with the parameters it binds, for one entity.
        /// </summary>
        Tuple<string, IDbDataParameter[]> GetSingleEntityParameters(object entity);
        /// <summary>
        /// Column/value pairs that identify the row to delete.
        /// </summary>
        Tuple<string, object>[] GetDeleteEntityKeyValues(object entity);
        string GetResetCloudSyncStampQuery();
        /// <summary>
        /// Gets the cloud synchronization status for the current provider
        /// </summary>
        /// <returns>A tuple containing the total amount of entities to process and the amount of entities that <b>still need to be processed</b></returns>
        Tuple<Int32, Int32> GetCloudSyncStatus(DbUniversal database);
        /// <summary>
        /// Marks the listed values as synchronized for the given table.
        /// </summary>
        bool UpdateCloudSyncStamp(CloudSyncTable entity, List<object> values, DbUniversal database);

    }
}
