/*
 * Builds a one-row daily summary of restaurant tables for a dashboard widget.
 * RestTablesResumeReport holds a session-date parameter bound to @sessiondate and supplies SQL
 * that totals closed documents and tmpdocumentstables rows for that date. It turns the result into
 * RestTablesResumeData items plus a parallel list of dictionaries. RestTablesResume wraps one
 * report instance and exposes those dictionaries as its Values, so they are filled only after
 * GetValuesFromDataTable has run on that instance. RestTablesResumeFactory creates a fresh widget
 * for each DashboardWidget and passes the entry to FillWidgetParamValues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// Report side of the widget: implements ICloudWidgetDataHolder by keeping typed rows in
    /// _values and the same rows as dictionaries in _widgetValues.
    /// </summary>
    public class RestTablesResumeReport : ReportBase, ICloudWidgetDataHolder
    {
        /// <summary>
        /// Typed result rows, replaced with a new list by every GetValuesFromDataTable call and by
        /// SetValues, so a caller holding the old reference keeps the earlier rows.
        /// </summary>
        private List<RestTablesResumeData> _values = new List<RestTablesResumeData>();
        /// <summary>
        /// Dictionary form of the same rows, in the same order as _values; only
        /// GetValuesFromDataTable rebuilds it, so SetValues leaves it as it was.
        /// </summary>
        private List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();

        private ReportParameter<Date> _sessionDate;

        public RestTablesResumeReport()
        {
            // Parameters are registered through a group; this report has one group that holds only
            // the session date.
            var paramGroup = new ReportParameterGroup("SessionDate");

            // Defaults to today's date with no time part, so a new report summarises the current
            // day until another date is set.
            _sessionDate = new ReportParameter<Date>()
            {
                Value = DateTime.Now.Date,
                ParamHolder = "@sessiondate",
                Caption = Language.Translate(45300),
                IsVisibleOnWidget = true,
                Name = "sessiondate"
            };

            paramGroup.Parameters = new List<ReportParameter>() {_sessionDate};

            ParameterGroups.Add(paramGroup);
        }

        public override string Name => Language.Translate(4073);

        public override IList Values => _values;

        public override Type ValuesType => typeof(RestTablesResumeData);

        public List<Dictionary<string, object>> WidgetValues => _widgetValues;

        /// <summary>
        /// Typed access to the parameter: the getter casts Value to DateTime and the setter writes
        /// to the same parameter object the query binds.
        /// </summary>
        public DateTime SessionDate
        {
            get => (DateTime) _sessionDate.Value;
            set { _sessionDate.Value = value; }
        }

        public override ReportQuery GetQuery()
        {
            // The first branch gives one row per closed document (Sales = 1) whose type has
            // documenttype 0, created on the session date. Cashier flow 1 adds its quantity,
            // amount, persons and one closed table; flow 2 subtracts them; any other flow adds 0.
            // So a flow-2 document of 10.00 adds -10.00 to total_paid and -1 to closed_tables. The
            // second branch gives one row per table object with tmpdocumentstables rows that day
            // (Sales = 0), counted as one open table, whose amounts feed total_to_pay.
            return new ReportQuery
            {
                Sql = @"SELECT 
                    ROUND(SUM(CASE
                                WHEN Sales = 0 THEN TotalAmount
                                ELSE 0
                            END),
                            2) AS total_to_pay,
                    ROUND(SUM(CASE
                                WHEN Sales = 1 THEN TotalAmount
                                ELSE 0
                            END),
                            2) AS total_paid,
                    ROUND(SUM(Quantity), 2) AS total_items,
                    SUM(NumberPersons) AS customers,
                    SUM(closed_tables) AS closed_tables,
                    SUM(open_tables) AS open_tables
                FROM
                    (SELECT 
                        1 AS Sales,
                            SUM(CASE
                                WHEN documentsheaders.CashierFlow = 1 THEN documentsbodys.Quantity
                                WHEN documentsheaders.cashierflow = 2 THEN (- 1) * documentsbodys.Quantity
                                ELSE 0.00
                            END) AS Quantity,
                            SUM(CASE
                                WHEN documentsheaders.cashierflow = 1 THEN documentsbodys.TotalAmount
                                WHEN documentsheaders.cashierflow = 2 THEN (- 1) * documentsbodys.TotalAmount
                                ELSE 0.00
                            END) AS TotalAmount,
                            CASE
                                WHEN documentsheaders.cashierflow = 1 THEN documentsheaders.NumberPersons
                                WHEN documentsheaders.cashierflow = 2 THEN (- 1) * documentsheaders.NumberPersons
                                ELSE 0
                            END AS NumberPersons,
                            CASE
                                WHEN documentsheaders.cashierflow = 1 THEN 1
                                WHEN documentsheaders.CashierFlow = 2 THEN (- 1) * 1
                                ELSE 0
                            END AS closed_tables,
                            0 AS open_tables
                    FROM
                        documentsbodys
                    LEFT JOIN documentsheaders ON documentsheaders.number = documentsbodys.number
                        AND documentsheaders.SerieId = documentsbodys.SerieId
                        AND documentsheaders.DocumentTypeId = documentsbodys.DocumentTypeId
                    LEFT JOIN xconfigdocumentstypes ON xconfigdocumentstypes.id = documentsbodys.DocumentTypeId
                    WHERE
                        xconfigdocumentstypes.documenttype = 0
                            AND DATE(documentsheaders.Creationdate) = DATE(@sessiondate)
                    GROUP BY documentsbodys.DocumentTypeId , documentsbodys.SerieId , documentsbodys.Number UNION ALL SELECT 
                        0 AS tmpSales,
                            SUM(Quantity) AS Quantity,
                            SUM(TotalAmount) AS TotalAmount,
                            xconfigsalezonesareaobjects.NumberPersons AS NumberPersons,
                            0 AS closed_tables,
                            1 AS open_tables
                    FROM
                        tmpdocumentstables
                    LEFT JOIN xconfigsalezonesareaobjects ON xconfigsalezonesareaobjects.id = tmpdocumentstables.SaleZoneAreaObjectId
                    WHERE
                        DATE(tmpdocumentstables.creationdate) = DATE(@sessiondate)
                    GROUP BY tmpdocumentstables.SaleZoneAreaObjectId UNION ALL SELECT 
                        0 AS tmpSales,
                            0 AS Quantity,
                            0 AS TotalAmount,
                            0 AS NumberPersons,
                            0 AS closed_tables,
                            0 AS open_tables
                    FROM
                        xconfigsalezonesareaobjects
                    WHERE
                        (status = 4 OR status = 0)) AS tabx;"
            };
        }

        /// <summary>
        /// Rebuilds both lists from the query result. For null or empty input it returns the new
        /// empty list, leaving the widget with no values; otherwise each row becomes one
        /// RestTablesResumeData and one dictionary.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            _values = new List<RestTablesResumeData>();
            _widgetValues = new List<Dictionary<string, object>>();

            if (data == null || data.Rows.Count == 0)
            {
                return _values;
            }

            foreach (DataRow dr in data.Rows)
            {
                var item = new RestTablesResumeData();
                // Each column goes through its text form: NULL becomes 0; otherwise the text must
                // parse as an int, or as a decimal in the lines below, under the current culture,
                // or Convert throws FormatException.
                item.open_tables = dr.IsNull("open_tables") ? 0 : Convert.ToInt32(dr["open_tables"].ToString());
                item.closed_tables = dr.IsNull("closed_tables") ? 0 : Convert.ToInt32(dr["closed_tables"].ToString());
                item.customers = dr.IsNull("customers") ? 0 : Convert.ToInt32(dr["customers"].ToString());
                item.total_items = dr.IsNull("total_items") ? 0 : Convert.ToDecimal(dr["total_items"].ToString());
                item.total_paid = dr.IsNull("total_paid") ? 0 : Convert.ToDecimal(dr["total_paid"].ToString());
                item.total_to_pay = dr.IsNull("total_to_pay") ? 0 : Convert.ToDecimal(dr["total_to_pay"].ToString());

                // The average spreads all money, paid and still to pay, over all tables: 120.00
                // paid plus 30.00 to pay over 3 closed and 2 open tables gives 150.00 / 5 = 30.00.
                // With no tables the average is set to 0, because decimal division by zero throws
                // DivideByZeroException.
                var totalTables = item.open_tables + item.closed_tables;
                var total = item.total_paid + item.total_to_pay;
                item.table_average = totalTables == 0 ? 0 : total / totalTables;
                // The dictionary is taken after table_average is set, so the widget also receives
                // the derived value.
                _widgetValues.Add(item.ToDictionary());
                _values.Add(item);
            }

            return _values;
        }

        /// <summary>
        /// Replaces the typed rows only. values must be a List&lt;RestTablesResumeData&gt; or the
        /// cast throws InvalidCastException, and WidgetValues is not rebuilt from it.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<RestTablesResumeData>) values;
        }
    }

    /// <summary>
    /// Each call builds a new widget, and with it a new report, for one dashboard entry.
    /// </summary>
    public class RestTablesResumeFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget widget)
        {
            var retVal = new RestTablesResume();
            retVal.FillWidgetParamValues(widget);
            return retVal;
        }
    }

    /// <summary>
    /// Static widget showing the summary; its name comes from the report and its values from the
    /// report's dictionary list.
    /// </summary>
    public class RestTablesResume : CloudWidgetBase
    {
        /// <summary>
        /// One report per widget, so the WidgetValues it reads belong to this instance only.
        /// </summary>
        private RestTablesResumeReport report = new RestTablesResumeReport();

        public override ReportBase Report => report;

        public override string Name => report.Name;

        public override WidgetTypeId Type => WidgetTypeId.Static;

        /// <summary>
        /// A new configuration object is created on each read.
        /// </summary>
        public override IWidgetConfiguration Configuration => new WidgetConfiguration
        {
            ShowLabel = true,
            SupportsConfig = false,
            SupportsRefresh = true
        };

        public override List<List<IWidgetValueConfiguration>> ValuesConfiguration
        {
            get
            {
                // Each inner list is one group of values. Every Name equals a field set on
                // RestTablesResumeData in GetValuesFromDataTable, so the two must be renamed
                // together. Counts and item totals use Number; money uses Currency in EUR.
                return new List<List<IWidgetValueConfiguration>>()
                {
                    new List<IWidgetValueConfiguration>()
                    {
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(12117),
                            DataType = WidgetValueDataKind.Number,
                            DataFormat = "1.0-0",
                            Name = "open_tables",
                            DisplayType = WidgetValueDisplayKind.Gauge,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration()
                        {
                            DisplayName = Language.Translate(43093),
                            DataType =  WidgetValueDataKind.Number,
                            DataFormat = "1.0-0",
                            Name = "closed_tables",
                            DisplayType = WidgetValueDisplayKind.GaugeTotal,
                            ShowEmpty = true,
                        },
                    },
                    new List<IWidgetValueConfiguration>()
                    {
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(100),
                            DataType = WidgetValueDataKind.Number,
                            DataFormat = "1.0-0",
                            Name = "customers",
                            DisplayType = WidgetValueDisplayKind.Big,
                            ShowEmpty = true,
                        },
                        new WidgetValueConfiguration()
                        {
                            DisplayName = Language.Translate(900),
                            DataType =  WidgetValueDataKind.Number,
                            DataFormat = "1.0-0",
                            Name = "total_items",
                            DisplayType = WidgetValueDisplayKind.Big,
                            ShowEmpty = true,
                        },
                    },
                    new List<IWidgetValueConfiguration>()
                    {
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(45301),
                            DataType = WidgetValueDataKind.Currency,
                            DataFormat = "EUR",
                            Name = "table_average",
                            DisplayType = WidgetValueDisplayKind.Big,
                            ShowEmpty = true,
                        }
                    },
                    new List<IWidgetValueConfiguration>()
                    {
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(45302),
                            DataType = WidgetValueDataKind.Currency,
                            DataFormat = "EUR",
                            Name = "total_paid",
                            DisplayType = WidgetValueDisplayKind.Big,
                            ShowEmpty = true,
                        }
                    },
                    new List<IWidgetValueConfiguration>()
                    {
                        new WidgetValueConfiguration
                        {
                            DisplayName = Language.Translate(45303),
                            DataType = WidgetValueDataKind.Currency,
                            DataFormat = "EUR",
                            Name = "total_to_pay",
                            DisplayType = WidgetValueDisplayKind.Big,
                            ShowEmpty = true,
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Empty until the report's GetValuesFromDataTable has run; after SetValues it still shows
        /// the earlier dictionaries.
        /// </summary>
        public override List<Dictionary<string, object>> Values => report.WidgetValues;
    }
}
