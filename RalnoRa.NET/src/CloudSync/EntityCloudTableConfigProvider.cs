/*
 * Rows of the entities table pass through the shared manager with this provider's table and type
 * names. The Entity's Guid property fills both the delete record and the single-row fetch. Marking
 * as synced reads the row's integer Id and passes it to EntityProvider.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    /// <summary>
    /// Entities are keyed by EntityGuid for deletes and single fetches, but are marked as synced by
    /// their integer Id.
    /// </summary>
    [CloudSyncConfigMapping(typeof(Entity), false, false)]
    public class EntityCloudTableConfigProvider : CloudTableConfigProviderBase<Entity>
    {
        #region implementation
        public override String TableName => "entities";

        public override String TypeName => "Entity";        

        /// <summary>
        /// The entity must be an Entity, or the null from the "as" cast makes reading Guid throw.
        /// </summary>
        public override Tuple<string, object>[] GetDeleteEntityKeyValues(Object entity)
        {
            var entityBE = (entity as Entity);

            // The key is sent under the column name EntityGuid, taken from the Guid property.
            return new Tuple<string, object>[] 
            {
                new Tuple<string, object>("EntityGuid", entityBE.Guid),
            };
        }

        /// <summary>
        /// The manager places this clause in the WHERE of the generated select.
        /// </summary>
        public override Tuple<string, System.Data.IDbDataParameter[]> GetSingleEntityParameters(Object entity)
        {
            var entityBE = (entity as Entity);

            string clauseQuery = "EntityGuid = @p_entityGuid";            
          
            var parametersQuery = new System.Data.IDbDataParameter[] 
            {
                Db.CurrentDatabase.CreateParameter("@p_entityGuid", entityBE.Guid),
            };

            return new Tuple<string, System.Data.IDbDataParameter[]>(clauseQuery, parametersQuery);
        }

        public override bool UpdateCloudSyncStamp(CloudSyncTable entity, List<Object> values, DbUniversal database)
        {
            EntityProvider provider = new EntityProvider(database);
            Int32 idIndex = entity.Columns.IndexOf("Id");
            // Unboxing needs the value to be a boxed Int32. A value of another numeric type, such
            // as Int64, throws InvalidCastException.
            Int32 id = (Int32)values[idIndex];
            // Marking as synced is delegated to EntityProvider instead of the shared
            // CloudEntitiesSyncProvider update.
            return provider.UpdateCloudSyncStamp(id);
        }
        #endregion
    }
}
