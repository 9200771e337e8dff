/*
 * Describes a month summary grid widget whose data come from a MonthAnalysisReport constructed
 * with false. The widget has no query or row handling of its own. Report hands the report to the
 * widget framework, Values passes through the report's WidgetValues, and ValuesConfiguration lays
 * out twelve value entries in seven groups. Name and the display labels come from
 * Language.Translate, so they follow the active language.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class MonthResume : CloudWidgetBase
    {
        /// <summary>
        /// Returns the field declared below; its initializer runs before any constructor body, so
        /// Report is never null on a constructed widget.
        /// </summary>
        public override ReportBase Report { get { return _report; } }

        public override string Name
        {
            get
            {
                return Language.Translate(45326);
            }
        }

        public override WidgetTypeId Type
        {
            get{ return WidgetTypeId.GRID;}
        }
       

        /// <summary>
        /// Created with the widget, so each MonthResume works with its own report instance.
        /// </summary>
        private MonthAnalysisReport _report = new MonthAnalysisReport(false);
        /// <summary>
        /// A new object per read; refresh is enabled and per-widget configuration is not.
        /// </summary>
        public override IWidgetConfiguration Configuration
        {
            get
            {
                return  new WidgetConfiguration
                {
                    ShowLabel = true,
                    SupportsConfig = false,
                    SupportsRefresh = true
                };
            }
        }
        
        /// <summary>
        /// Each inner list is one group of entries; an entry's Name is the key it stands for, the
        /// same convention MonthDailySales follows where its dictionary keys are visible.
        /// </summary>
        public override List<List<IWidgetValueConfiguration>> ValuesConfiguration
        {
            get
            {
                return new List<List<IWidgetValueConfiguration>>
                {
                    new List<IWidgetValueConfiguration>{
                        // The heading entry has no DisplayName; read as a custom date pattern,
                        // "MMMM - yyyy" shows the full month name, a dash and the four-digit year.
                        new WidgetValueConfiguration
                        {
                            DataType = WidgetValueDataKind.DATETIME,
                            DataFormat = "MMMM - yyyy",
                            Name = "start_date",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration
                        {
                            DataType = WidgetValueDataKind.CURRENCY,
                            DataFormat = "EUR",
                            Name = "TotalAmount",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty = true,
                        },
                    },
                    new List<IWidgetValueConfiguration>{
                         new WidgetValueConfiguration
                        {
                            // Uses the PROGRESSBAR display kind; ShowEmpty is false here and on
                            // sales_prediction, and true on every other entry.
                            DataType = WidgetValueDataKind.FLOAT,
                            Name = "month_progress",
                            DisplayType = WidgetValueDisplayKind.PROGRESSBAR,
                            ShowEmpty = false,
                        },
                    },
                     new List<IWidgetValueConfiguration>
                     {
                        new WidgetValueConfiguration
                        {
                            // Labels are the translated text with a colon appended in code, so the
                            // colon appears in every language.
                            DisplayName = Language.Translate(45319) + ":",
                            DataType = WidgetValueDataKind.CURRENCY,
                            DataFormat = "EUR",
                            Name = "TotalNetamount",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(1053) + ":",
                            DataType = WidgetValueDataKind.CURRENCY,
                            DataFormat = "EUR",
                            Name = "TotalTaxAmount",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty = true,
                        }
                     },
                     new List<IWidgetValueConfiguration>
                     {
                        new WidgetValueConfiguration
                        {
                           // The count entries in this group and the next share DataFormat
                           // "1.0-0", while total_items and dailyItems below set no DataFormat.
                           DisplayName = Language.Translate(33692) + ":",
                            DataType = WidgetValueDataKind.CURRENCY,
                            DataFormat = "EUR",
                            Name = "TotalDiscounts",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(45320) + ":",
                            DataType = WidgetValueDataKind.FLOAT,
                            DataFormat = "1.0-0",
                            Name = "NumberDays",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty = true,
                        },
                     },
                     new List<IWidgetValueConfiguration>
                     {
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(45321) + ":",
                            DataType = WidgetValueDataKind.FLOAT,
                            DataFormat = "1.0-0",
                            Name = "transactions",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(45322) + ":",
                            DataType = WidgetValueDataKind.FLOAT,
                            DataFormat = "1.0-0",
                            Name = "dailyTransactions",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty = true,
                        },
                     },
                      new List<IWidgetValueConfiguration>
                     {
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(33314)+ ":",
                            DataType = WidgetValueDataKind.FLOAT,
                            Name = "total_items",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(45323)+ ":",
                            DataType = WidgetValueDataKind.FLOAT,
                            Name = "dailyItems",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty = true,
                        },
                     },
                      new List<IWidgetValueConfiguration>
                     {
                        new WidgetValueConfiguration
                        {
                            // The last group holds a single currency entry in EUR.
                            DisplayName = Language.Translate(45327)+ ":",
                            DataType = WidgetValueDataKind.CURRENCY,
                            DataFormat = "EUR",
                            Name = "sales_prediction",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty = false,
                        }
                     },
                    
                    
                };
            }
        }

        /// <summary>
        /// Returns the report's current list reference, so it reflects whatever the report last
        /// produced.
        /// </summary>
        public override List<Dictionary<string, object>> Values
        {
            get
            {
                return _report.WidgetValues;
            }            
        }


    }
}
