/*
 * Flattens the in-memory item barcode list into MobileItemBarcode objects for mobile sync. GetList
 * reads GlobalVars.GlobalListItemBarcodeBE on every call and builds a new list, so the result
 * reflects whatever that global list holds at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
	public class MobileItemBarcodeSynchronizer : InMemoryOperationProvider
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
            var list = new List<MobileItemBarcode>();
            // Each barcode gives one output row, so an item with several barcodes yields several
            // rows that share the same ItemId. An empty global list gives an empty result.
            foreach (var itemBarcode in GlobalVars.GlobalListItemBarcodeBE)
            {
                var mobileItemBarcode = new MobileItemBarcode()
                {
                    BarCode = itemBarcode.Barcode,
                    ItemId = itemBarcode.ItemKeyId,
                    Quantity = (double)itemBarcode.Quantity,
                    Type = itemBarcode.BarcodeType,
                    Attributes = itemBarcode.Attributes,
                    Price = (double)itemBarcode.RetailPrice
                };
                list.Add(mobileItemBarcode);
            }
            return list;
        }

        public void ReloadList()
        {
            throw new NotImplementedException();
        }
    }
}
