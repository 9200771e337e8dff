/*
 * Turns each warehouse in GlobalVars.GlobalListWarehouses into a MobileWarehouse that carries only
 * its id and description, keeping the order of the global list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
	public class MobileWarehouseSynchronizer : InMemoryOperationProvider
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
            var warehouses = new List<MobileWarehouse>();
            // Reads the global list on each call and builds a new one, so an empty global list
            // gives an empty result, and changes to the returned list leave GlobalVars untouched.
            foreach (var warehouseBE in GlobalVars.GlobalListWarehouses)
            {
                var mobileWarehouse = new MobileWarehouse()
                {
                    Id = warehouseBE.Id,
                    Name = warehouseBE.Description,
                };
                warehouses.Add(mobileWarehouse);
            }
            return warehouses;
        }

        public void ReloadList()
        {
            throw new NotImplementedException();
        }
    }
}
