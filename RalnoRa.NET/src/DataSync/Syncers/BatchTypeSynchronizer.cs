/*
 * Applies create, update and delete messages for batch types to GlobalVars.GlobalBatchTypes, keyed
 * by Id, and rebuilds it on request through GlobalVars.LoadBatchTypes.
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
    /// Keeps the in-memory batch types (GlobalVars.GlobalBatchTypes, by id) in step with changes
    /// made on other terminals.
    /// </summary>
    public class BatchTypeSynchronizer : InMemoryOperationProvider
    {
        public IEnumerable GetList()
        {
            return GlobalVars.GlobalBatchTypes.Values;
        }

        void InMemoryOperationProvider.Save(object entity)
        {
            var batchType = (BatchType)entity;
            // Assigning by key makes Save act like Update: a create for an Id already present
            // replaces that entry instead of failing.
            GlobalVars.GlobalBatchTypes[batchType.Id] = batchType;
        }

        void InMemoryOperationProvider.Update(object entity)
        {
            var batchType = (BatchType)entity;
            GlobalVars.GlobalBatchTypes[batchType.Id] = batchType;
        }

        void InMemoryOperationProvider.Delete(object entity)
        {
            // Removing an Id that is not present leaves the collection unchanged.
            GlobalVars.GlobalBatchTypes.Remove(((BatchType)entity).Id);
        }

        public void ReloadList()
        {
            GlobalVars.LoadBatchTypes();
        }
    }
}
