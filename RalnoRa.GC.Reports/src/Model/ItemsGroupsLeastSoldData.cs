/*
 * Plain row type for an item-group report: each property is one column, and its attributes supply
 * the localized caption, width and cell template.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports.Model
{
    public class ItemsGroupsLeastSoldData
    {
        /// <summary>
        /// The group id cell links to the ItemGroupBE entity.
        /// </summary>
        [DisplayNameLocalized(35126), ColumnWidth(60), EntityLinkCellTemplate(typeof(ItemGroupBE))]
        public int ItemGroupId { get; set; }

        [DisplayNameLocalized(35127), ColumnWidth(150)]
        public string ItemGroupDescription { get; set; }

        [DisplayNameLocalized(35128), QuantityCellTemplate]
        public decimal Quantity { get; set; }

        [DisplayNameLocalized(31167), DateCellTemplate]//Data último mov
        public DateTime LastSellingDate { get; set; }
    }
}
