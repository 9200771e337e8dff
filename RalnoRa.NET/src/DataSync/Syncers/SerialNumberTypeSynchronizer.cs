/*
 * Applies create, update and delete messages for serial number types to
 * GlobalVars.GlobalSerialNumberTypes, keyed by Id, and rebuilds it on request through
 * GlobalVars.LoadSerialNumberTypes.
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
    /// Keeps the in-memory serial number types (GlobalVars.GlobalSerialNumberTypes, by id) in step
    /// with changes made on other terminals.
    /// </summary>
    public class SerialNumberTypeSynchronizer : InMemoryOperationProvider
    {
        public IEnumerable GetList()
        {
            return GlobalVars.GlobalSerialNumberTypes.Values;
        }

        void InMemoryOperationProvider.Save(object entity)
        {
            var serialNumberType = (SerialNumberType)entity;
            // Writing by key means a create for an Id that is already there replaces it, so Save
            // and Update end the same.
            GlobalVars.GlobalSerialNumberTypes[serialNumberType.Id] = serialNumberType;
        }

        void InMemoryOperationProvider.Update(object entity)
        {
            var serialNumberType = (SerialNumberType)entity;
            GlobalVars.GlobalSerialNumberTypes[serialNumberType.Id] = serialNumberType;
        }

        void InMemoryOperationProvider.Delete(object entity)
        {
            // An Id that is not present is simply not removed; the collection stays as it was.
            GlobalVars.GlobalSerialNumberTypes.Remove(((SerialNumberType)entity).Id);
        }

        public void ReloadList()
        {
            GlobalVars.LoadSerialNumberTypes();
        }
    }
}
