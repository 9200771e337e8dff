/*
 * Defines a dashboard table widget that summarises one day's sales. It owns a
 * DaySalesResumeReport, hands it out as Report and forwards that report's widget rows as Values.
 * It describes how to show four amounts, each in its own group. Values reads straight through to
 * the report, so the widget shows whatever rows the report last produced.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class DaySalesResume : CloudWidgetBase
    {
        /// <summary>
        /// One report per widget instance. Report and Values both go through this same object, so
        /// the loaded data and the displayed rows stay in step.
        /// </summary>
        private DaySalesResumeReport report = new DaySalesResumeReport();

        public override ReportBase Report => report;
        public override string Name => Language.Translate(45330);
        public override WidgetTypeId Type => WidgetTypeId.ReportTable;

        /// <summary>
        /// Built anew on every read, so changes made to the returned object are not kept. Labels
        /// and refresh are enabled; configuration is not.
        /// </summary>
        public override IWidgetConfiguration Configuration => new WidgetConfiguration()
        {
            ShowLabel = true,
            SupportsConfig = false,
            SupportsRefresh = true
        };

        /// <summary>
        /// Also rebuilt on each read. The outer list holds four groups of one entry each, shown in
        /// this order. Every entry is an Amount shown as a label with the "EUR" format and
        /// ShowEmpty set. Its Name identifies which field of the value rows it displays.
        /// </summary>
        public override List<List<IWidgetValueConfiguration>> ValuesConfiguration => new List<List<IWidgetValueConfiguration>>
        {
            new List<IWidgetValueConfiguration>()
            {
                new WidgetValueConfiguration()
                {
                    DisplayName = Language.Translate(30003),
                    DataType = WidgetValueDataKind.Amount,
                    DataFormat = "EUR",
                    Name = "total_paid",
                    DisplayType = WidgetValueDisplayKind.Label,
                    ShowEmpty = true
                },
            },
            new List<IWidgetValueConfiguration>()
            {
                new WidgetValueConfiguration()
                {
                    DisplayName = Language.Translate(45319),
                    DataType = WidgetValueDataKind.Amount,
                    DataFormat = "EUR",
                    Name = "totalNet_paid",
                    DisplayType = WidgetValueDisplayKind.Label,
                    ShowEmpty = true
                },
            },
            new List<IWidgetValueConfiguration>()
            {
                new WidgetValueConfiguration()
                {
                    DisplayName = Language.Translate(36508),
                    DataType = WidgetValueDataKind.Amount,
                    DataFormat = "EUR",
                    Name = "taxes_paid",
                    DisplayType = WidgetValueDisplayKind.Label,
                    ShowEmpty = true
                },
            },
            new List<IWidgetValueConfiguration>()
            {
                new WidgetValueConfiguration()
                {
                    DisplayName = Language.Translate(20088),
                    DataType = WidgetValueDataKind.Amount,
                    DataFormat = "EUR",
                    Name = "discounts_applied",
                    DisplayType = WidgetValueDisplayKind.Label,
                    ShowEmpty = true
                },
            },
        };

        /// <summary>
        /// Read through on each access rather than copied, so it follows whichever list the report
        /// currently holds.
        /// </summary>
        public override List<Dictionary<string, object>> Values => report.WidgetValues;
    }
}
