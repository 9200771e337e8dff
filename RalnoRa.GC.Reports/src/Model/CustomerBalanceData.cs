/*
 * Holds one row of a customer balance listing: the customer key and name, a registration date and
 * a decimal balance, with localized display names and, on the key, attributes naming the Entity
 * type and an Id sort mode.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31513)]
    public class CustomerBalanceData
    {
        [DisplayNameLocalized(35209)]
        [EntityType(typeof(RalnoRa.Entities.Entity), "CustomerKeyId", true)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Id)]
        public string CustomerKeyId { get; set; }

        [DisplayNameLocalized(35210)]
        public string CustomerName { get; set; }

        [DisplayNameLocalized(35211)]
        public DateTime RegisterDate { get; set; }

        [DisplayNameLocalized(35212)]
        public decimal Balance { get; set; }
    }
}
