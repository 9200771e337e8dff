/*
 * Config rows move through the shared manager. The generated select adds this provider's
 * XConfigMisc filter to the pending-sync clause, and the single-row fetch uses the Id and
 * SecondaryId pair. Delete records, single fetches and the synced stamp all key on that pair, and
 * a null SecondaryId becomes an empty string in every case. UpdateCloudSyncStamp finds both key
 * values by column position in the row and passes them to CloudEntitiesSyncProvider.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    using System;
    using RalnoRa.Data;
    using RalnoRa.Data.Providers;
    using RalnoRa.Entities;

    /// <summary>
    /// Config rows are keyed by the pair Id and SecondaryId. Only rows whose Id is XConfigMisc are
    /// selected for sync.
    /// </summary>
    [CloudSyncConfigMapping(typeof(IConfig), false, false)]
    public class ConfigCloudTableConfigProvider : CloudTableConfigProviderBase<IConfig>
    {
        public override string TableName => "config";
        public override string TypeName => "IConfig";
        /// <summary>
        /// The entity must be an IConfig. Otherwise the "as" cast gives null and reading Id throws,
        /// which FillDeleteEntity catches, returning a delete record with no keys.
        /// </summary>
        public override Tuple<string, object>[] GetDeleteEntityKeyValues(Object entity)
        {
            var configBE = entity as IConfig;
            return new Tuple<string, object>[] 
            {
                new Tuple<string, object>("Id", configBE.Id),
                new Tuple<string, object>("SecondaryId", configBE.SecondaryId ?? String.Empty)
            };
        }
        /// <summary>
        /// GenerateQuery ANDs this clause after any main clause, including the single-entity
        /// clause. A single fetch therefore finds nothing unless the row's Id is XConfigMisc.
        /// </summary>
        public override string[] WhereClauses => new string[] { "Id = 'XConfigMisc'" };

        public override System.Tuple<String, System.Data.IDbDataParameter[]> GetSingleEntityParameters(Object entity)
        {
            var configBE = entity as IConfig;

            // Both parts of the key are bound as parameters, with a null SecondaryId sent as an
            // empty string to match how delete keys are built.
            var clauseQuery = "Id = @p_id AND SecondaryId = @p_secondaryId";
            var parametersQuery = new System.Data.IDbDataParameter[] 
            {
                Db.CurrentDatabase.CreateParameter("@p_id", configBE.Id),
                Db.CurrentDatabase.CreateParameter("@p_secondaryId", configBE.SecondaryId ?? String.Empty),
            };

            return new Tuple<String, System.Data.IDbDataParameter[]>(clauseQuery, parametersQuery);
        }

        public override bool UpdateCloudSyncStamp(CloudSyncTable entity, List<Object> values, DbUniversal database)
        {
            // The values list is aligned with entity.Columns, so a column's position in Columns
            // gives the index of its value.
            Int32 idIndex = entity.Columns.IndexOf("Id");
            // Both key columns must hold strings, or the cast throws.
            String id = (String)values[idIndex];

            idIndex = entity.Columns.IndexOf("SecondaryId");
            String secondaryId = (String)values[idIndex];

            CloudEntitiesSyncProvider provider = new CloudEntitiesSyncProvider(database);

            // Table, column and where text go to CloudEntitiesSyncProvider together with the
            // parameters that the where text names.
            var table = "config";
            var column = "SyncStamp";
            var whereClause = @"Where Id = @p_id and SecondaryId = @p_secondaryId";
            var parameters = new System.Data.IDbDataParameter[] {
                                    database.CreateParameter("@p_id", id),
                                    database.CreateParameter("@p_secondaryId", secondaryId)
                                    };

            return provider.UpdateCloudSyncStamp(table, column, whereClause, parameters);
        }
    }
}
