/*
 * Exposes a tiles-dashboard widget that shows, per document series, a card count, a description, a
 * money total, a sales percentage and signed/locked summaries. The widget owns one
 * DocumentSeriesReport. The report's query results fill its WidgetValues list, and Values returns
 * that list unchanged. ValuesConfiguration tells the dashboard how to display each key of those
 * dictionaries. Configuration and ValuesConfiguration build new objects on every read.
 */
using System.Collections.Generic;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class DocumentSeries : CloudWidgetBase
    {
        public override ReportBase Report => report;

        /// <summary>
        /// Created with the widget and never reassigned, so Report and Values always refer to the
        /// same report; Values stays an empty list until the report has loaded rows.
        /// </summary>
        private DocumentSeriesReport report = new DocumentSeriesReport();

        public override string Name => Language.Translate(45316);

        public override Framework.WidgetTypeId Type => Framework.WidgetTypeId.TilesDashboard;

        public override IWidgetConfiguration Configuration => new WidgetConfiguration
        {
            ShowLabel = true,
            SupportsConfig = false,
            SupportsRefresh = true,
        };

        /// <summary>
        /// Three display groups; each Name must match a key of the dictionaries in Values, which
        /// the report builds from the DocumentSeriesData members of the same names.
        /// </summary>
        public override List<List<IWidgetValueConfiguration>> ValuesConfiguration => new List<List<IWidgetValueConfiguration>>
        {
            new List<IWidgetValueConfiguration>
            {
                new WidgetValueConfiguration
                {
                    DataType = WidgetValueDataKind.Int,
                    Name = "card_Count",
                    DisplayType = WidgetValueDisplayKind.Normal,
                    ShowEmpty = true
                },
                new WidgetValueConfiguration
                {
                    DataType = WidgetValueDataKind.String,
                    Name = "serie_description",
                    DisplayType = WidgetValueDisplayKind.Normal,
                    ShowEmpty = true
                },
                new WidgetValueConfiguration
                {
                    DataType = WidgetValueDataKind.Money,
                    Name = "total",
                    DisplayType = WidgetValueDisplayKind.Normal,
                    ShowEmpty = true
                }
            },

            new List<IWidgetValueConfiguration>
            {
                new WidgetValueConfiguration
                {
                    // The same sales_percentage value is declared twice, once as a plain number
                    // and once as a chart.
                    DataType = WidgetValueDataKind.Double,
                    Name = "sales_percentage",
                    DisplayType = WidgetValueDisplayKind.Normal,
                    ShowEmpty = true
                },
                new WidgetValueConfiguration
                {
                    DataType = WidgetValueDataKind.Double,
                    Name = "sales_percentage",
                    DisplayType = WidgetValueDisplayKind.Chart,
                    ShowEmpty = true
                }
            },

            new List<IWidgetValueConfiguration>
            {
                new WidgetValueConfiguration
                {
                    // Unlike the entries in the other groups, these two leave ShowEmpty at its
                    // default.
                    DataType = WidgetValueDataKind.String,
                    Name = "signedDisplay",
                    DisplayType = WidgetValueDisplayKind.Normal
                },
                new WidgetValueConfiguration
                {
                    DataType = WidgetValueDataKind.String,
                    Name = "lockedDisplay",
                    DisplayType = WidgetValueDisplayKind.Normal,
                }
            }
        };

        public override List<Dictionary<string, object>> Values => report.WidgetValues;
    }
}
