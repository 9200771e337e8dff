/*
 * Applies create, update and delete messages for item units to the shared
 * GlobalVars.GlobalListItemUnit, matching entries by Id, and rebuilds the list on request through
 * GlobalVars.LoadListItemsUnits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
    /// <summary>
    /// Keeps the in-memory list of item units (GlobalVars.GlobalListItemUnit) in step with changes made on
    /// other terminals; records are matched by Id.
    /// </summary>
    public class ItemUnitSynchronizer : InMemoryOperationProvider
    {
        public IEnumerable GetList()
        {
            return GlobalVars.GlobalListItemUnit;
        }

        void InMemoryOperationProvider.Save(object entity)
        {
            // A create can arrive before any load has filled the list, so an empty one is made for
            // it.
            if (GlobalVars.GlobalListItemUnit == null)
                GlobalVars.GlobalListItemUnit = new List<ItemUnitBE>();
            GlobalVars.GlobalListItemUnit.Add((ItemUnitBE)entity);
        }

        void InMemoryOperationProvider.Update(object entity)
        {
            var record = (ItemUnitBE)entity;
            // With no list or no entry of that Id the index is -1, and the update is ignored
            // instead of inserted.
            var index = GlobalVars.GlobalListItemUnit == null ? -1 : GlobalVars.GlobalListItemUnit.FindIndex(x => x.Id == record.Id);
            if (index >= 0)
                GlobalVars.GlobalListItemUnit[index] = record;
        }

        void InMemoryOperationProvider.Delete(object entity)
        {
            var record = (ItemUnitBE)entity;
            // RemoveAll takes out every entry with that Id, duplicates included; when the list is
            // null nothing happens.
            GlobalVars.GlobalListItemUnit?.RemoveAll(x => x.Id == record.Id);
        }

        public void ReloadList()
        {
            GlobalVars.LoadListItemsUnits();
        }
    }
}
