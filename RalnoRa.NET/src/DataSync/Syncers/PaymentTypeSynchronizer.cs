/*
 * Applies create, update and delete messages for payment types to the shared
 * GlobalVars.GlobalListPaymentType, matching entries by Id, and rebuilds the list on request
 * through GlobalVars.LoadListPaymentTypes.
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
    /// Keeps the in-memory list of payment types (GlobalVars.GlobalListPaymentType) in step with changes made on
    /// other terminals; records are matched by Id.
    /// </summary>
    public class PaymentTypeSynchronizer : InMemoryOperationProvider
    {
        public IEnumerable GetList()
        {
            return GlobalVars.GlobalListPaymentType;
        }

        void InMemoryOperationProvider.Save(object entity)
        {
            // Makes the list when no load has filled it yet, so the first create is not lost.
            if (GlobalVars.GlobalListPaymentType == null)
                GlobalVars.GlobalListPaymentType = new List<PaymentTypeBE>();
            GlobalVars.GlobalListPaymentType.Add((PaymentTypeBE)entity);
        }

        void InMemoryOperationProvider.Update(object entity)
        {
            var record = (PaymentTypeBE)entity;
            // An update for an Id the list does not hold, or with no list at all, is ignored; it
            // never adds the record.
            var index = GlobalVars.GlobalListPaymentType == null ? -1 : GlobalVars.GlobalListPaymentType.FindIndex(x => x.Id == record.Id);
            if (index >= 0)
                GlobalVars.GlobalListPaymentType[index] = record;
        }

        void InMemoryOperationProvider.Delete(object entity)
        {
            var record = (PaymentTypeBE)entity;
            // Every entry with the Id is removed; nothing happens when the list is null.
            GlobalVars.GlobalListPaymentType?.RemoveAll(x => x.Id == record.Id);
        }

        public void ReloadList()
        {
            GlobalVars.LoadListPaymentTypes();
        }
    }
}
