/*
 * Converts every item-supplier record from ItemSupplierProvider.GetAll into a MobileItemSupplier,
 * reading the store on each GetList call. Prices are turned into doubles and the cost price date
 * into Unix seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
	public class MobileItemSupplierSynchronizer : InMemoryOperationProvider
	{
		public void Save(object entity)
		{
			throw new NotImplementedException();
		}

		public void Update(object entity)
		{
			throw new NotImplementedException();
		}

		public void Delete(object entity)
		{
			throw new NotImplementedException();
		}

		public IEnumerable GetList()
		{
			var itemSupplierProvider = new ItemSupplierProvider();
			var itemSuppliers = itemSupplierProvider.GetAll();
			var mobileItemSuppliers = new List<MobileItemSupplier>();

			// Each supplier record gives one output entry, in the order GetAll returns them.
			foreach (var itemSupplier in itemSuppliers)
			{
				var mobileItemSupplier = new MobileItemSupplier();

				// Subtracts the Unix epoch and truncates to whole seconds through the long cast. A
				// date two days after the epoch gives 172800, and dates before it give negative
				// numbers.
				mobileItemSupplier.CostPriceDate = (long)itemSupplier.CostPriceDate.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
				mobileItemSupplier.ItemId = itemSupplier.ItemId;
				mobileItemSupplier.NetPrice = (double)itemSupplier.NetPrice;
				mobileItemSupplier.RetailPrice = (double)itemSupplier.RetailPrice;
				mobileItemSupplier.SupplierItemId = itemSupplier.SupplierItemId;
				mobileItemSupplier.SupplierId = itemSupplier.SupplierId;
				mobileItemSupplier.ItemAttributes = itemSupplier.ItemAttributes;

				mobileItemSuppliers.Add(mobileItemSupplier);
			}
			return mobileItemSuppliers;
		}

		public void ReloadList()
		{
			throw new NotImplementedException();
		}
	}
}
