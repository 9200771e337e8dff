/*
 * Applies create, update and delete messages for warehouses to the shared
 * GlobalVars.GlobalListWarehouses, matching entries by Id, and rebuilds the list on request
 * through GlobalVars.LoadWarehouses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync
{
    /// <summary>
    /// Keeps the in-memory list of warehouses (GlobalVars.GlobalListWarehouses) in step with changes made on
    /// other terminals; records are matched by Id.
    /// </summary>
    public class WarehouseSynchronizer : InMemoryOperationProvider
    {
        public IEnumerable GetList()
        {
            return GlobalVars.GlobalListWarehouses;
        }

        void InMemoryOperationProvider.Save(object entity)
        {
            // When no load has filled the list yet, an empty one is made so the created warehouse
            // is kept.
            if (GlobalVars.GlobalListWarehouses == null)
                GlobalVars.GlobalListWarehouses = new List<WarehouseBE>();
            GlobalVars.GlobalListWarehouses.Add((WarehouseBE)entity);
        }

        void InMemoryOperationProvider.Update(object entity)
        {
            var record = (WarehouseBE)entity;
            // The index is -1 for a null list or an unknown Id, so such an update is dropped,
            // never appended.
            var index = GlobalVars.GlobalListWarehouses == null ? -1 : GlobalVars.GlobalListWarehouses.FindIndex(x => x.Id == record.Id);
            if (index >= 0)
                GlobalVars.GlobalListWarehouses[index] = record;
        }

        void InMemoryOperationProvider.Delete(object entity)
        {
            var record = (WarehouseBE)entity;
            // RemoveAll clears every entry with that Id, duplicates included; with a null list
            // nothing is done.
            GlobalVars.GlobalListWarehouses?.RemoveAll(x => x.Id == record.Id);
        }

        public void ReloadList()
        {
            GlobalVars.LoadWarehouses();
        }
    }
}
