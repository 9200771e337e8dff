/*
 * Plain data row for a chart of sold item quantities: customer and item keys as strings, plus a
 * decimal quantity.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.ChartReports
{
    public class ItemSoldQuantitiesData
    {
        /// <summary>
        /// Only CustomerKeyId carries EntityType, naming Entity and the key property.
        /// </summary>
        [EntityType(typeof(Entity), "CustomerKeyId", false)]
        public string CustomerKeyId { get; set; }

        public string ItemKeyId { get; set; }
        public decimal Quantity { get; set; }
    }
}
