using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.CloudSync
{
    /// <summary>
    /// Sends the local tables (everything but the accumulated totals) to the cloud. Each provider
    /// marked with CloudSyncConfigMapping gives the rows still pending (SyncStamp differs from
    /// CloudSyncStamp); they go in batches, and each row the cloud took is stamped as synced.
    /// Deleted entities wait in cloudsyncdeleted until the cloud took their delete record.
    /// </summary>
    public class EntitiesCloudSyncManager
    {
        internal const int BatchSize = 100;

        static readonly Lazy<List<Tuple<CloudSyncConfigMappingAttribute, ICloudTableConfigProvider>>> _mappings =
            new Lazy<List<Tuple<CloudSyncConfigMappingAttribute, ICloudTableConfigProvider>>>(FindMappings);

        int _synchronizing;

        public bool IsSynchronizing { get { return _synchronizing != 0; } }

        #region Providers

        /// <summary>
        /// Every provider class of this assembly with its mappings, one entry per mapping.
        /// </summary>
        internal static List<Tuple<CloudSyncConfigMappingAttribute, ICloudTableConfigProvider>> Mappings
        {
            get { return _mappings.Value; }
        }

        static List<Tuple<CloudSyncConfigMappingAttribute, ICloudTableConfigProvider>> FindMappings()
        {
            Type[] types;
            try
            {
                types = typeof(ICloudTableConfigProvider).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }

            var result = new List<Tuple<CloudSyncConfigMappingAttribute, ICloudTableConfigProvider>>();
            foreach (var type in types.Where(t => t.IsClass && !t.IsAbstract && typeof(ICloudTableConfigProvider).IsAssignableFrom(t)))
            {
                var mappings = type.GetCustomAttributes(typeof(CloudSyncConfigMappingAttribute), false).Cast<CloudSyncConfigMappingAttribute>().ToList();
                if (mappings.Count == 0 || type.GetConstructor(Type.EmptyTypes) == null)
                {
                    continue;
                }
                var provider = (ICloudTableConfigProvider)Activator.CreateInstance(type);
                foreach (var mapping in mappings)
                {
                    result.Add(Tuple.Create(mapping, provider));
                }
            }
            return result;
        }

        /// <summary>
        /// The provider of an entity type, accumulated totals included (a mapping of a base type
        /// or interface fits its subclasses). With operations, only a provider sending all of
        /// them; the one sending exactly those wins. Without, the provider that sends creations
        /// wins. Null when none fits.
        /// </summary>
        public ICloudTableConfigProvider GetCloudTableConfigProvider(Type entityType, DataOperations operations = 0)
        {
            var candidates = Mappings.Where(m => m.Item1.Type.IsAssignableFrom(entityType));

            if (operations != 0)
            {
                candidates = candidates
                    .Where(m => (m.Item1.Operations & operations) == operations)
                    .OrderByDescending(m => m.Item1.Type == entityType)
                    .ThenByDescending(m => m.Item1.Operations == operations);
            }
            else
            {
                candidates = candidates
                    .OrderByDescending(m => m.Item1.Type == entityType)
                    .ThenByDescending(m => (m.Item1.Operations & DataOperations.Create) != 0);
            }

            return candidates.Select(m => m.Item2).FirstOrDefault();
        }

        #endregion

        #region Synchronization

        /// <summary>
        /// One run over every entity table: the pending deletes first, then the pending rows. A
        /// run already going makes this return at once.
        /// </summary>
        public async Task SyncAction()
        {
            if (Interlocked.Exchange(ref _synchronizing, 1) == 1)
            {
                return;
            }

            try
            {
                CloudSyncService.Instance.NotifySynchronization("Entities synchronization started", CloudSyncServiceCategory.Entities);

                var requestManager = new CloudTableSyncRequestManager();
                var database = Db.CurrentDatabase.Clone();

                if (await SendDeletedEntities(requestManager, database))
                {
                    foreach (var provider in Mappings.Where(m => !m.Item1.IsAccumulatedTotal).Select(m => m.Item2).Distinct())
                    {
                        if (!await SyncProvider(provider, requestManager, database))
                        {
                            break;
                        }
                    }
                }

                CloudSyncService.Instance.NotifySynchronization("Entities synchronization ended", CloudSyncServiceCategory.Entities);
            }
            catch (Exception ex)
            {
                CloudSyncService.Instance.NotifyError($"Entities synchronization: {ex.Message}", ex, CloudSyncServiceCategory.Entities);
            }
            finally
            {
                Interlocked.Exchange(ref _synchronizing, 0);
            }
        }

        /// <summary>
        /// Sends every pending row of one table (used after the rows were marked for a date range).
        /// </summary>
        public async Task FullEntitySyncAction(ICloudTableConfigProvider provider)
        {
            if (provider == null)
            {
                return;
            }
            try
            {
                await SyncProvider(provider, new CloudTableSyncRequestManager(), Db.CurrentDatabase.Clone());
            }
            catch (Exception ex)
            {
                CloudSyncService.Instance.NotifyError($"{provider.TypeName} synchronization: {ex.Message}", ex, CloudSyncServiceCategory.Entities);
            }
        }

        /// <summary>
        /// Batches until no row is pending. False when the cloud could not take a batch, so the
        /// run stops and the rows wait for the next one.
        /// </summary>
        static async Task<bool> SyncProvider(ICloudTableConfigProvider provider, CloudTableSyncRequestManager requestManager, DbUniversal database)
        {
            var configManager = new CloudSyncTableConfigManager(provider);
            int sent = 0;

            while (true)
            {
                var table = configManager.Fill(BatchSize);
                if (table == null || table.Values.Count == 0)
                {
                    break;
                }

                if (!await requestManager.SendTable(table))
                {
                    return false;
                }

                int stamped = 0;
                foreach (var values in table.Values)
                {
                    if (provider.UpdateCloudSyncStamp(table, values, database))
                    {
                        stamped++;
                    }
                }
                sent += table.Values.Count;

                // Rows that cannot be stamped would be read again forever; the next run retries
                // them.
                if (stamped == 0 || table.Values.Count < BatchSize)
                {
                    break;
                }
            }

            if (sent > 0)
            {
                CloudSyncService.Instance.NotifyInformation($"{provider.TypeName}: {sent} sent", CloudSyncServiceCategory.Entities);
            }
            return true;
        }

        #endregion

        #region Deleted entities

        /// <summary>
        /// Keeps the delete record of an entity (its key values) until the cloud took it.
        /// </summary>
        internal void AddDeletedEntity(object entity, DataOperations operation)
        {
            var provider = GetCloudTableConfigProvider(entity.GetType(), operation);
            if (provider == null)
            {
                return;
            }

            var deleteTable = new CloudSyncTableConfigManager(provider).FillDeleteEntity(entity);
            if (deleteTable.Values.Count == 0)
            {
                return;
            }

            var syncEntity = entity as ICloudSyncEntity;
            var guid = syncEntity != null && syncEntity.SyncGuid != Guid.Empty ? syncEntity.SyncGuid : Guid.NewGuid();
            var database = Db.CurrentDatabase.Clone();
            database.ExecuteCommand(
                "REPLACE INTO cloudsyncdeleted (Guid, EntityType, Content) VALUES (@p_guid, @p_entityType, @p_content);",
                database.CreateParameter("@p_guid", guid.ToString()),
                database.CreateParameter("@p_entityType", provider.TypeName),
                database.CreateParameter("@p_content", JsonConvert.SerializeObject(deleteTable)));
        }

        static async Task<bool> SendDeletedEntities(CloudTableSyncRequestManager requestManager, DbUniversal database)
        {
            var deleted = database.GetDataTable("SELECT Guid, EntityType, Content FROM cloudsyncdeleted;");
            foreach (DataRow row in deleted.Rows)
            {
                var table = JsonConvert.DeserializeObject<CloudSyncTable>(row["Content"].ToString());
                if (!await requestManager.SendTable(table))
                {
                    return false;
                }
                database.ExecuteCommand("DELETE FROM cloudsyncdeleted WHERE Guid = @p_guid;", database.CreateParameter("@p_guid", row["Guid"].ToString()));
            }
            return true;
        }

        #endregion

        #region Recalculation

        /// <summary>
        /// Asks the cloud to drop its sales documents of the date range (a delete record with the
        /// range), before they are marked to be sent again.
        /// </summary>
        public async Task ClearDocumentsBetweenDates(DateTime startDate, DateTime endDate)
        {
            var provider = GetCloudTableConfigProvider(typeof(SalesDocument));
            if (provider == null)
            {
                return;
            }

            var table = new CloudSyncTable(provider.TypeName) { Delete = true };
            table.AddValue("StartDate", startDate.Date, false, false);
            table.AddValue("EndDate", endDate.Date, false, false);

            if (!await new CloudTableSyncRequestManager().SendTable(table))
            {
                CloudSyncService.Instance.NotifyWarning($"{provider.TypeName}: the cloud did not clear {startDate:d} - {endDate:d}", CloudSyncServiceCategory.Recalculation);
            }
        }

        #endregion
    }
}
