/*
 * Presents the monthly sales analysis as a list widget. It owns one MonthAnalysisReport, built in
 * comparison mode by its parameterless constructor, and passes on that report, its name and its
 * dictionary rows, so what it shows comes from the report's last Refresh. ValuesConfiguration sets
 * which row keys are shown, in what order and with what format. Every Name in it matches a
 * MonthAnalysisData property.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class MonthAnalysis : CloudWidgetBase
    {

        /// <summary>
        /// Created with the widget, so every MonthAnalysis has its own report and parameters;
        /// nothing runs the query here.
        /// </summary>
        MonthAnalysisReport _report = new MonthAnalysisReport();

        /// <summary>
        /// Exposing the report lets callers refresh it and change its parameters, such as the
        /// session date; Values then reads what that refresh produced.
        /// </summary>
        public override ReportBase Report => _report;

        /// <summary>
        /// Taken from the report, so the widget and the report show the same translated title.
        /// </summary>
        public override string Name => _report.Name;

        public override WidgetTypeId Type => WidgetTypeId.List;

        /// <summary>
        /// Expression-bodied, so each read returns a new configuration object and changes made to
        /// it are not kept; refresh is allowed, while config is switched off.
        /// </summary>
        public override IWidgetConfiguration Configuration => new WidgetConfiguration()
        {
                ShowLabel = true,
                SupportsConfig = false,
                SupportsRefresh = true
        };

        /// <summary>
        /// Also built anew on each read, so the translated labels are fetched again every time.
        /// Each inner list is one display line of one or two values, keyed by Name into the
        /// dictionaries in Values; the first line has no labels. DataFormat is a currency code for
        /// amounts, a date pattern for start_date and a number pattern for counts. ShowEmpty is set
        /// to true on the first five lines and on v_daily_items.
        /// </summary>
        public override List<List<IWidgetValueConfiguration>> ValuesConfiguration => new List<List<IWidgetValueConfiguration>>()
            {
                    new List<IWidgetValueConfiguration>()
                    {
                            // In comparison mode the report's Values hold the year-earlier row, so
                            // these first values come from it. The later lines show the v_
                            // differences and ratios, which the report fills only in comparison
                            // mode and only when the year-earlier total is non-zero. The ratios
                            // are stored as fractions, such as 0.2 for a rise of a fifth.
                            new WidgetValueConfiguration() { DataType = WidgetValueDataKind.DateTime, DataFormat = "MMMM - yyyy", Name = "start_date" , DisplayType = WidgetValueDisplayKind.MainSecondaryLine, ShowEmpty = true},
                            new WidgetValueConfiguration() { DataType = WidgetValueDataKind.Currency, DataFormat = "EUR", Name = "TotalAmount" , DisplayType = WidgetValueDisplayKind.MainSecondaryLine, ShowEmpty = true},
                    },
                    new List<IWidgetValueConfiguration>()
                    {
                            new WidgetValueConfiguration() { DisplayName = Language.Translate(45319) + ":", DataType = WidgetValueDataKind.Currency, DataFormat = "EUR", Name = "TotalNetamount" , DisplayType = WidgetValueDisplayKind.MainSecondaryLine, ShowEmpty = true},
                            new WidgetValueConfiguration() { DisplayName = Language.Translate(1053) + ":", DataType = WidgetValueDataKind.Currency, DataFormat = "EUR", Name = "TotalTaxAmount" , DisplayType = WidgetValueDisplayKind.MainSecondaryLine, ShowEmpty = true}
                    },
                    new List<IWidgetValueConfiguration>()
                    {
                            new WidgetValueConfiguration() { DisplayName = Language.Translate(33692) + ":", DataType = WidgetValueDataKind.Currency, DataFormat = "EUR", Name = "TotalDiscounts" , DisplayType = WidgetValueDisplayKind.MainSecondaryLine, ShowEmpty = true},
                            new WidgetValueConfiguration() { DisplayName = Language.Translate(45320) + ":", DataType = WidgetValueDataKind.Number, DataFormat = "1.0-0", Name = "NumberDays" , DisplayType = WidgetValueDisplayKind.MainSecondaryLine, ShowEmpty = true},
                    }, 

                    new List<IWidgetValueConfiguration>()
                    {
                            new WidgetValueConfiguration() { DisplayName = Language.Translate(45321) + ":", DataType = WidgetValueDataKind.Number, DataFormat = "1.0-0", Name = "transactions", DisplayType = WidgetValueDisplayKind.MainSecondaryLine , ShowEmpty = true},
                            new WidgetValueConfiguration() { DisplayName = Language.Translate(45322) + ":", DataType = WidgetValueDataKind.Number, DataFormat = "1.0-0", Name = "dailyTransactions" , DisplayType = WidgetValueDisplayKind.MainSecondaryLine, ShowEmpty = true},
                    },  
                    
                    new List<IWidgetValueConfiguration>()
                    {
                            new WidgetValueConfiguration() { DisplayName = Language.Translate(33314) + ":", DataType = WidgetValueDataKind.Number, Name = "total_items" , DisplayType = WidgetValueDisplayKind.MainSecondaryLine, ShowEmpty = true},
                            new WidgetValueConfiguration() { DisplayName = Language.Translate(45323) + ":", DataType = WidgetValueDataKind.Number, Name = "dailyItems"  , DisplayType = WidgetValueDisplayKind.MainSecondaryLine, ShowEmpty = true},
                    }, 

                    new List<IWidgetValueConfiguration>() { new WidgetValueConfiguration() { DisplayName = Language.Translate(45324) + ":", DataType = WidgetValueDataKind.Currency, DataFormat = "EUR", Name = "v_sales", DisplayType = WidgetValueDisplayKind.MainSecondaryLine } },
                    new List<IWidgetValueConfiguration>() { new WidgetValueConfiguration() { DataType = WidgetValueDataKind.Percentage, Name = "v_sales_ratio", DisplayType = WidgetValueDisplayKind.SecondaryMainLine } },

                    new List<IWidgetValueConfiguration>()
                    {
                            new WidgetValueConfiguration() { DisplayName = Language.Translate(45321) + ":", DataType = WidgetValueDataKind.Integer, DataFormat = "1.0-0",  Name = "v_trans", DisplayType = WidgetValueDisplayKind.MainSecondaryLine},
                            new WidgetValueConfiguration() { DataType = WidgetValueDataKind.Percentage, Name = "v_trans_ratio" , DisplayType = WidgetValueDisplayKind.SecondaryLine},
                    },
                    new List<IWidgetValueConfiguration>()
                    {
                            new WidgetValueConfiguration() { DisplayName = Language.Translate(33314) + ":", DataType = WidgetValueDataKind.Integer, Name = "v_items", DisplayType = WidgetValueDisplayKind.MainSecondaryLine},
                            new WidgetValueConfiguration() { DataType = WidgetValueDataKind.Percentage, Name = "v_items_ratio", DisplayType = WidgetValueDisplayKind.SecondaryLine },
                    }, 
                    
                    new List<IWidgetValueConfiguration>()
                    {
                            new WidgetValueConfiguration() { DisplayName = Language.Translate(45322) + ":", DataType = WidgetValueDataKind.Integer, DataFormat = "1.0-0", Name = "v_daily_trans", DisplayType = WidgetValueDisplayKind.MainSecondaryLine},
                            new WidgetValueConfiguration() { DataType = WidgetValueDataKind.Percentage, Name = "v_daily_trans_ratio", DisplayType = WidgetValueDisplayKind.SecondaryLine},
                    },
                    new List<IWidgetValueConfiguration>()
                    {
                            new WidgetValueConfiguration() { DisplayName = Language.Translate(45323) + ":", DataType = WidgetValueDataKind.Integer,  Name = "v_daily_items", DisplayType = WidgetValueDisplayKind.MainSecondaryLine, ShowEmpty = true} ,
                            new WidgetValueConfiguration() { DataType = WidgetValueDataKind.Percentage, Name = "v_daily_items_ratio", DisplayType = WidgetValueDisplayKind.SecondaryLine}
                    },

                   new List<IWidgetValueConfiguration>()
                    {
                            new WidgetValueConfiguration() { DisplayName = Language.Translate(45325) + ":", DataType = WidgetValueDataKind.Integer, Name = "v_prediction", DisplayType = WidgetValueDisplayKind.MainSecondaryLine},
                            new WidgetValueConfiguration() { Name = "v_prediction_ratio" , DataType = WidgetValueDataKind.Percentage, DisplayType = WidgetValueDisplayKind.MainSecondaryLine}

                    }
            };

        /// <summary>
        /// Returns the report's current list reference. Refresh swaps in a new list, so Refresh
        /// must run before this shows data, and a list returned earlier is not updated.
        /// </summary>
        public override List<Dictionary<string, object>> Values => _report.WidgetValues;
    }
}
