/*
 * Row shape for monthly chart data: a month name and decimal total, customer and salesman strings
 * tagged with an entity type and key column each, and an integer document type.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.ChartReports
{
    public partial class TotalSalesAndPurchasesByMonthData
    {
        public string Month { get; set; }
        public decimal Total { get; set; }

        [EntityType(typeof(Entity), "EntityKeyId", true)]
        public string Customer { get; set; }

        [EntityType(typeof(UserBE), "SalesmanId", true)]
        public string Salesman { get; set; }

        public int DocumentType { get; set; }
    }
}
