/*
 * Holds one kitchen weight reading, with its employee, body Guid, board number, quantity and item,
 * and builds display text from it. The DataSyncProvider attribute names KitchenWeightSynchronizer
 * for this type.
 */
using System;
using System.Linq;
using RalnoRa.DataSync;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [DataSyncProvider(typeof(KitchenWeightSynchronizer))]
    public class KitchenWeightBE
    {
        public int EmployeeId { get; set; }
        public Guid BodyGuid { get; set; }
        public int BoardNumber { get; set; }
        public decimal Quantity { get; set; }
        public string ItemDescription { get; set; }
        public int ItemGroupId { get; set; }

        public string QuantityHolder
        {
            get
            {
                // Always shows three decimals in the current culture's format: for example, 1.5
                // becomes "1.500", and extra digits are rounded away.
                return Quantity.ToString("0.000");
            }
        }

        public string EmployeeDescriptionHolder
        {
            get
            {
                // Employee 7 found as "Ana" gives "7 - Ana"; an id missing from the global
                // employee list gives just "7".
                UserBE user = GlobalVars.GlobalListEmployee.FirstOrDefault(o => o.Id == EmployeeId);
                if (user != null)
                    return string.Format("{0} - {1}", user.Id, user.Name);
                else
                    return EmployeeId.ToString();
            }
        }

    }
}
