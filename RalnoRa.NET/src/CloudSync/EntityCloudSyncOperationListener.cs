using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    /// <summary>
    /// Hears the deletes of the entities sent to the cloud. Creations and changes need no message:
    /// their SyncStamp already marks them for the next run. A deleted row is gone from its table,
    /// so its delete record is kept for the cloud at once.
    /// </summary>
    public class EntityCloudSyncOperationListener : IDataOperationListener
    {
        readonly EntitiesCloudSyncManager _syncManager;

        public EntityCloudSyncOperationListener(EntitiesCloudSyncManager syncManager)
        {
            _syncManager = syncManager;
        }

        /// <summary>
        /// The entity types of the providers that send deletes.
        /// </summary>
        public List<Type> GetTypesToListen()
        {
            return EntitiesCloudSyncManager.Mappings
                .Where(m => !m.Item1.IsAccumulatedTotal && (m.Item1.Operations & DataOperations.Delete) != 0)
                .Select(m => m.Item1.Type)
                .Distinct()
                .ToList();
        }

        public void RegisterListeners()
        {
            DataOperationsManager.Register(this, DataOperations.Delete, GetTypesToListen());
        }

        public void Unregister()
        {
            DataOperationsManager.Unregister(this);
        }

        /// <summary>
        /// A failure is notified; the delete itself has already happened and is not undone.
        /// </summary>
        public void OnDelete(object entity)
        {
            try
            {
                _syncManager.AddDeletedEntity(entity, DataOperations.Delete);
            }
            catch (Exception ex)
            {
                CloudSyncService.Instance.NotifyError($"Deleted {entity.GetType().Name} not kept for the cloud: {ex.Message}", ex, CloudSyncServiceCategory.Entities);
            }
        }

        public void OnCreate(object entity)
        {
        }

        public void OnRead(object entity)
        {
        }

        public void OnUpdate(object entity)
        {
        }

        public void OnCheckEdition(EntityCheckMessage message)
        {
        }

        public void Dispose()
        {
            Unregister();
        }
    }
}
