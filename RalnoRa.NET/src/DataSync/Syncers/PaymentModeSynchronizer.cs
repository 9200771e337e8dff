/*
 * Keeps the GlobalVars payment mode list in step with changes and notifies subscribers of each
 * one. Save, Update and Delete are explicit interface implementations, reachable only through
 * InMemoryOperationProvider.
 */
using System;
using System.Collections;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
    public class PaymentModeSynchronizer : InMemoryOperationProvider
    {
		/// <summary>
		/// Returns the global list itself, not a copy, so later changes made here are visible to
		/// any holder of this list.
		/// </summary>
		public IEnumerable GetList()
		{
			return GlobalVars.GlobalListPaymentMode;
		}

		void InMemoryOperationProvider.Save(object entity)
        {
            // Any exception, including a failed cast, is caught and ignored. Save adds the mode
            // without checking for an existing Id.
            try
            {
                var paymentMode = (PaymentModeBE)entity;
                GlobalVars.GlobalListPaymentMode.Add(paymentMode);
                SubscriberManager.Notify(typeof(PaymentModeBE), paymentMode, NotifyingAction.Create);
            }
			catch (Exception) { }
        }

        void InMemoryOperationProvider.Update(object entity)
		{
			try
            {
                var paymentMode = (PaymentModeBE)entity;
                // Replaces the first mode with the same Id. When none matches, the list is
                // unchanged, but the Update notification is still sent.
                var index = GlobalVars.GlobalListPaymentMode.FindIndex(x => x.Id == paymentMode.Id);

                if (index >= 0 && index <= GlobalVars.GlobalListPaymentMode.Count - 1)
                {
                    GlobalVars.GlobalListPaymentMode[index] = paymentMode;
                }

                SubscriberManager.Notify(typeof(PaymentModeBE), paymentMode, NotifyingAction.Update);
            }
			catch (Exception) { }
        }

        void InMemoryOperationProvider.Delete(object entity)
        {
            try
            {
                var paymentMode = (PaymentModeBE)entity;
                // Removes the first mode with the same Id. The Delete notification is sent even
                // when nothing was removed.
                var index = GlobalVars.GlobalListPaymentMode.FindIndex(x => x.Id == paymentMode.Id);

                if (index >= 0 && index <= GlobalVars.GlobalListPaymentMode.Count - 1)
                {
                    GlobalVars.GlobalListPaymentMode.RemoveAt(index);
                }

                SubscriberManager.Notify(typeof(PaymentModeBE), paymentMode, NotifyingAction.Delete);
            }
			catch (Exception) { }
        }

		public void ReloadList()
		{
			GlobalVars.LoadListPaymentModes();
		}
    }
}
