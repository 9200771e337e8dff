/*
 * Keeps one DataOperationLog listener per log-definition class and hooks it into
 * DataOperationsManager. RegisterFromConfig is the entry point: it loads the saved
 * DataOperationLogConfig entries and unregisters every current listener. It then registers one
 * listener per config when the GDPR operation-log setting is on. VerifyCheckSums walks the stored
 * records to check that none was altered or removed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.Utils
{
    public static class DataOperationLogManager
    {
        private static Dictionary<Type, DataOperationLog> _listeners = new Dictionary<Type, DataOperationLog>();

        /// <summary>
        /// Log-definition classes offered through AvailableLogTypes.
        /// </summary>
        private static List<Type> _availableLogTypes = new List<Type>()
        {
            typeof(ItemBEDataLog),
            typeof(UserDataLog),
            typeof(EntityDataLog),
            typeof(SalesDocumentsDataLog),
            typeof(PurchaseDocumentsDataLog),
            typeof(StockDocumentsDataLog)
        };

        #region Properties
        public static List<Type> AvailableLogTypes => _availableLogTypes;

        public static Dictionary<Type, DataOperationLog> Listeners { get => _listeners; set => _listeners = value; }
        #endregion

        #region Public methods
        /// <summary>
        /// Listeners are keyed by the definition's own class, not by the entity type. Registering
        /// the same definition again unregisters the old listener before adding the new one. A null
        /// definition, as from a config without EntityType, is ignored.
        /// </summary>
        public static void Register(IDataOperationLog entity)
        {
            if (entity == null)
            {
                return;
            }

            var type = entity.EntityType;
            DataOperationLog log;
            Type entityType = entity.GetType();

            if (Listeners.ContainsKey(entityType))
            {
                log = Listeners[entityType];
                DataOperationsManager.Unregister(log);
                Listeners.Remove(entityType);
            }

            // The listener takes the definition's flags, key function and full-log setting; the
            // int flags are cast to DataOperations here and for the manager.
            log = new DataOperationLog(type, (DataOperations)entity.OperationFlags, entity.GetKeyId, entity.FullOperationLog);

            Listeners.Add(entityType, log);
            DataOperationsManager.Register(log, (DataOperations)entity.OperationFlags, null);
        }

        /// <summary>
        /// Configs are read before UnregisterAll. Listeners are removed even when the GDPR setting
        /// is off, so turning the setting off stops all logging. A failed checksum check is only
        /// written to the log and does not undo registration.
        /// </summary>
        public static void RegisterFromConfig(bool ValidateCheckSum = false)
        {
            Data.ConfigProvider provider = new Data.ConfigProvider();
            var configs = provider.GetAll<DataOperationLogConfig>("DataOperationLog");

            UnregisterAll();

            if (GlobalVars.GDPR.UseOperationLog)
            {
                foreach (var cfg in configs)
                {
                    Register(cfg.Entity);
                }
            }

            if (ValidateCheckSum && !VerifyCheckSums())
            {
                Log.Write("Data Operations log error");
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Replaces the dictionary instead of clearing it, so a reference obtained earlier through
        /// Listeners still holds the old entries.
        /// </summary>
        private static void UnregisterAll()
        {
            foreach (var log in _listeners.Values)
            {
                RalnoRa.Framework.DataOperationsManager.Unregister(log);
            }

            _listeners = new Dictionary<Type, DataOperationLog>();
        }
        #endregion

        #region Verify ChechSum

        /// <summary>
        /// Returns false at the first record whose stored checksum differs from a fresh hash, or
        /// whose id breaks the run starting at GetFirstId. Example: with first id 5, records 5, 6,
        /// 8 fail at 8, because 7 was expected. The check passes only if GetAll yields ids in
        /// ascending, consecutive order.
        /// </summary>
        public static bool VerifyCheckSums()
        {
            Data.Providers.DataOperationLogProvider provider = new Data.Providers.DataOperationLogProvider();

            var id = provider.GetFirstId();
            foreach (var item in provider.GetAll())
            {
                if (item.CheckSum != Hash.GetHash(item.HashText, Hash.HashType.SHA1, Encoding.UTF8) || id != item.Id)
                {
                    return false;
                }
                id++;
            }

            return true;
        }
        #endregion
    }
}
