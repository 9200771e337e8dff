/*
 * Applies create, update and delete messages for load and unload places to the shared
 * GlobalVars.GlobalListLoadUnloadPlace, matching entries by Id, and rebuilds the list on request
 * through GlobalVars.LoadListLoadUnloadPlace.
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
    /// Keeps the in-memory list of load and unload places (GlobalVars.GlobalListLoadUnloadPlace) in step with changes made on
    /// other terminals; records are matched by Id.
    /// </summary>
    public class LoadUnloadPlaceSynchronizer : InMemoryOperationProvider
    {
        public IEnumerable GetList()
        {
            return GlobalVars.GlobalListLoadUnloadPlace;
        }

        void InMemoryOperationProvider.Save(object entity)
        {
            // A create may come before the list is loaded; an empty list is made so the record is
            // kept.
            if (GlobalVars.GlobalListLoadUnloadPlace == null)
                GlobalVars.GlobalListLoadUnloadPlace = new List<LoadUnloadPlaceBE>();
            GlobalVars.GlobalListLoadUnloadPlace.Add((LoadUnloadPlaceBE)entity);
        }

        void InMemoryOperationProvider.Update(object entity)
        {
            var record = (LoadUnloadPlaceBE)entity;
            // -1 covers both a null list and an Id not in it; in both cases the update changes
            // nothing.
            var index = GlobalVars.GlobalListLoadUnloadPlace == null ? -1 : GlobalVars.GlobalListLoadUnloadPlace.FindIndex(x => x.Id == record.Id);
            if (index >= 0)
                GlobalVars.GlobalListLoadUnloadPlace[index] = record;
        }

        void InMemoryOperationProvider.Delete(object entity)
        {
            var record = (LoadUnloadPlaceBE)entity;
            // Removes every place with that Id, so duplicates left by repeated creates go too; a
            // null list is skipped.
            GlobalVars.GlobalListLoadUnloadPlace?.RemoveAll(x => x.Id == record.Id);
        }

        public void ReloadList()
        {
            GlobalVars.LoadListLoadUnloadPlace();
        }
    }
}
