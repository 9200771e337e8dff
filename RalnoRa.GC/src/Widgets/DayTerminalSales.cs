/*
 * Defines a table widget that lists sales per terminal. It has one group of six columns, and every
 * column is shown as records, with empty values displayed. The rows come from the WidgetValues of
 * the DayTerminalSalesReport held by this widget. Report and Values both expose that one report,
 * so whatever fills the report is exactly what the table shows.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class DayTerminalSales : CloudWidgetBase
    {

        public override ReportBase Report => report;

        public override WidgetTypeId Type => WidgetTypeId.TableWidget;

        /// <summary>
        /// A new list is built on every read, so changes made to a returned configuration are not
        /// kept. The column names are plain strings, so renaming one here is not checked against
        /// the row data.
        /// </summary>
        public override List<List<IWidgetValueConfiguration>> ValuesConfiguration => new List<List<IWidgetValueConfiguration>>(
        new[] { new List<IWidgetValueConfiguration>(
            new WidgetValueConfiguration[] {
                new WidgetValueConfiguration() { DisplayName = Language.Translate(4034), DataType = WidgetValueDataKind.SimpleText, Name = "terminal_name", DisplayType = WidgetValueDisplayKind.Records, ShowEmpty = true},
                new WidgetValueConfiguration() { DisplayName = Language.Translate(10202), DataType = WidgetValueDataKind.Cash, DataFormat = "EUR", Name = "total_paid", DisplayType = WidgetValueDisplayKind.Records, ShowEmpty = true},
                new WidgetValueConfiguration() { DisplayName = Language.Translate(45319), DataType = WidgetValueDataKind.Cash, DataFormat = "EUR", Name = "totalNet_paid", DisplayType = WidgetValueDisplayKind.Records, ShowEmpty = true},
                new WidgetValueConfiguration() { DisplayName = Language.Translate(33314), DataType = WidgetValueDataKind.SimpleNumeric, Name = "total_items", DisplayType = WidgetValueDisplayKind.Records, ShowEmpty = true},
                new WidgetValueConfiguration() { DisplayName = Language.Translate(36508), DataType = WidgetValueDataKind.Cash, DataFormat = "EUR", Name = "taxes_paid", DisplayType = WidgetValueDisplayKind.Records, ShowEmpty = true},
                new WidgetValueConfiguration() { DisplayName = Language.Translate(33692), DataType = WidgetValueDataKind.Cash, DataFormat = "EUR", Name = "total_discounts", DisplayType = WidgetValueDisplayKind.Records, ShowEmpty = true}
            }
        )});

        /// <summary>
        /// Returns the report's list directly, so the rows reflect the report's current state at
        /// the moment they are read.
        /// </summary>
        public override List<Dictionary<string, object>> Values => report.WidgetValues;

        /// <summary>
        /// Created once for each widget instance and never replaced, so Report and Values always
        /// refer to the same object.
        /// </summary>
        DayTerminalSalesReport report = new DayTerminalSalesReport();

        public override string Name => Language.Translate(45329);

        /// <summary>
        /// Also rebuilt on each read. It offers refresh and a label, but no configuration.
        /// </summary>
        public override IWidgetConfiguration Configuration => new WidgetConfiguration()
        {
            ShowLabel = true,
            SupportsConfig = false,
            SupportsRefresh = true
        };

    }
}
