/*
 * Defines the dashboard table widget that lists the day's sales per salesperson. It owns a
 * DaySalesmanTransactionReport, whose GetValuesFromDataTable builds the dictionary rows returned
 * by Values. ValuesConfiguration lays each row out in three groups: name with total sales, the
 * sales ratio, then item count and discounts. Name, Configuration and layout are rebuilt on each
 * read.
 */
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class DaySalesmanTransaction : CloudWidgetBase
    {
        /// <summary>
        /// Created with the widget. The report's constructor sets its session date to today, so a
        /// new widget covers the current day until that parameter changes.
        /// </summary>
        private DaySalesmanTransactionReport report = new DaySalesmanTransactionReport();
        public override ReportBase Report => report;
        public override WidgetTypeId Type => WidgetTypeId.ReportTable;
        /// <summary>
        /// Entry names match the column aliases in the report's SQL, apart from sales_ratio, which
        /// the report computes. The first group pairs user_name, as the Primary value, with that
        /// user's total_sales amount.
        /// </summary>
        public override List<List<IWidgetValueConfiguration>> ValuesConfiguration => new List<List<IWidgetValueConfiguration>>
        {
            new List<IWidgetValueConfiguration>()
            {
                new WidgetValueConfiguration()
                {
                    DataType = WidgetValueDataKind.String,
                    Name = "user_name",
                    DisplayType = WidgetValueDisplayKind.Primary,
                    ShowEmpty = true
                },
                new WidgetValueConfiguration()
                {
                    DataType = WidgetValueDataKind.Amount,
                    DataFormat = "EUR",
                    Name = "total_sales",
                    DisplayType = WidgetValueDisplayKind.Label,
                    ShowEmpty = true
                },
            },
            new List<IWidgetValueConfiguration>()
            {
                new WidgetValueConfiguration()
                {
                    // No SQL column feeds this. The report sets it to total_sales divided by
                    // total_paid and leaves it unset when total_paid is zero or null.
                    DataType = WidgetValueDataKind.Ratio,
                    Name = "sales_ratio",
                    DisplayType = WidgetValueDisplayKind.Ratio,
                    ShowEmpty = true
                },
            },
            new List<IWidgetValueConfiguration>()
            {
                new WidgetValueConfiguration()
                {
                    // Only this group has captions, each built from translated text plus a colon.
                    // total_items is a plain Number; total_discounts is an Amount.
                    DisplayName = Language.Translate(36490) + ":",
                    DataType = WidgetValueDataKind.Number,
                    Name = "total_items",
                    DisplayType = WidgetValueDisplayKind.Label,
                    ShowEmpty = true
                },
                new WidgetValueConfiguration()
                {
                    DisplayName = Language.Translate(20088) + ":",
                    DataType = WidgetValueDataKind.Amount,
                    DataFormat = "EUR",
                    Name = "total_discounts",
                    DisplayType = WidgetValueDisplayKind.Label,
                    ShowEmpty = true
                }
            }
        };

        /// <summary>
        /// Each load in the report swaps in a new list, so this property must be re-read after a
        /// refresh rather than kept.
        /// </summary>
        public override List<Dictionary<string, object>> Values => report.WidgetValues;

        public override string Name => Language.Translate(45332);

        public override IWidgetConfiguration Configuration => new WidgetConfiguration()
        {
            ShowLabel = true,
            SupportsConfig = false,
            SupportsRefresh = true
        };
    }
}
