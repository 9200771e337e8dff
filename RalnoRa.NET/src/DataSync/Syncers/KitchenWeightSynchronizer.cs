/*
 * Applies create, update and delete messages for kitchen weight requests to the shared
 * GlobalVars.GlobalListKitchenWeight, matching entries by BodyGuid rather than by an Id, and
 * rebuilds the list on request through GlobalVars.LoadListKitchenWeight.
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
    /// Keeps the in-memory list of kitchen weight requests (GlobalVars.GlobalListKitchenWeight) in step with changes made on
    /// other terminals; records are matched by BodyGuid.
    /// </summary>
    public class KitchenWeightSynchronizer : InMemoryOperationProvider
    {
        public IEnumerable GetList()
        {
            return GlobalVars.GlobalListKitchenWeight;
        }

        void InMemoryOperationProvider.Save(object entity)
        {
            // The list is made on the first create when nothing has loaded it yet.
            if (GlobalVars.GlobalListKitchenWeight == null)
                GlobalVars.GlobalListKitchenWeight = new List<KitchenWeightBE>();
            // No check for an existing BodyGuid is made, so a second create for the same request
            // adds a second entry.
            GlobalVars.GlobalListKitchenWeight.Add((KitchenWeightBE)entity);
        }

        void InMemoryOperationProvider.Update(object entity)
        {
            var record = (KitchenWeightBE)entity;
            // An unknown BodyGuid or a null list gives -1, so the changed request is dropped, not
            // added.
            var index = GlobalVars.GlobalListKitchenWeight == null ? -1 : GlobalVars.GlobalListKitchenWeight.FindIndex(x => x.BodyGuid == record.BodyGuid);
            if (index >= 0)
                GlobalVars.GlobalListKitchenWeight[index] = record;
        }

        void InMemoryOperationProvider.Delete(object entity)
        {
            var record = (KitchenWeightBE)entity;
            // Every entry with that BodyGuid goes; a null list makes this a no-op.
            GlobalVars.GlobalListKitchenWeight?.RemoveAll(x => x.BodyGuid == record.BodyGuid);
        }

        public void ReloadList()
        {
            GlobalVars.LoadListKitchenWeight();
        }
    }
}
