/*
 * Converts every item stock record loaded through ItemStockProvider.GetAll into a MobileItemStock.
 * The store is read on each GetList call rather than taken from a global cache.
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
	public class MobileItemStockSynchronizer : InMemoryOperationProvider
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
			var itemStockProvider = new ItemStockProvider();
			var itemStocks = itemStockProvider.GetAll();
			var mobileItemStocks = new List<MobileItemStock>();

			foreach (var itemStock in itemStocks)
			{
				var mobileItemStock = new MobileItemStock();
				mobileItemStock.AvailableQuantity = (double)itemStock.AvailableQuantity;
				// Gives seconds since the Unix epoch, with fractions cut off by the cast to long.
				// A LastEntrance one day and half a second after the epoch gives 86400, and
				// earlier dates give negative values.
				mobileItemStock.LastEntrance = (long)itemStock.LastEntrance.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
				mobileItemStock.ItemId = itemStock.ItemKeyId;
				mobileItemStock.WarehouseId = itemStock.WarehouseId;
				mobileItemStock.Attributes = itemStock.Attributes;

				mobileItemStocks.Add(mobileItemStock);
			}
			return mobileItemStocks;
		}

		public void ReloadList()
		{
			throw new NotImplementedException();
		}
	}
}
