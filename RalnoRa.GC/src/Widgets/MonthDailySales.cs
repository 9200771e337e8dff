/*
 * Produces a daily sales grid for one month. MonthDailySalesReport sums document totals per day
 * for the month of its session date. GetValuesFromDataTable then expands the result into one
 * MonthDailySalesData per calendar day, plus a parallel list of dictionaries. The MonthDailySales
 * widget owns one report and hands out those dictionaries as its Values. The session date
 * parameter sets both the SQL month and the days generated in C#, and WidgetValues stays empty
 * until GetValuesFromDataTable has run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Utils.Localization;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// One grid row per calendar day; the property names equal the SQL column aliases and the
    /// dictionary keys built in GetValuesFromDataTable.
    /// </summary>
    public class MonthDailySalesData
    {
        public DateTime date { get; set; }
        public int week_day { get; set; }
        public int day { get; set; }
        public int month { get; set; }
        public int year { get; set; }
        /// <summary>
        /// Signed daily sum; stays 0 when the query has no row, or a null total, for that day.
        /// </summary>
        public decimal total { get; set; }

    }
    public class MonthDailySalesReport : ReportBase, ICloudWidgetDataHolder
    {
        List<MonthDailySalesData> _values;
        ReportParameter<Date> _sessionDate;
        List<Dictionary<string, object>> _widgetValues = new List<Dictionary<string, object>>();
        public MonthDailySalesReport()
        {
            // Registers a single session-date parameter defaulting to the date at construction;
            // its ParamHolder is the @sessiondate placeholder used in GetQuery's SQL.
            var parameterGroup = new ReportParameterGroup("SessionDate");
            _sessionDate = new ReportParameter<Date>
            {
                Value = ((Date)DateTime.Now.Date),
                ParamHolder = "@sessiondate",
                Caption = Language.Translate(45300),
                IsVisibleOnWidget = true,
                Name = "sessiondate"
            };

            parameterGroup.Parameters = new List<ReportParameter> { _sessionDate };

            ParameterGroups.Add(parameterGroup);
        }

        /// <summary>
        /// The casts convert to and from the Date the parameter stores; setting it changes both the
        /// queried month and the days GetValuesFromDataTable generates.
        /// </summary>
        public DateTime SessionDate
        {
            get
            {
                return ((DateTime)_sessionDate.Value);
            }
            set
            {
                _sessionDate.Value = (Date)value;
            }
        }

        public override string Name
        {
            get { return Language.Translate(45308); }
        }

        public override System.Collections.IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get { return typeof(MonthDailySalesData); }
        }

        public List<Dictionary<string, object>> WidgetValues
        {
            get { return _widgetValues; }
        }

        public override ReportQuery GetQuery()
        {
            return new ReportQuery
            {
                Sql = @"SELECT 
                            DATE(documentsheaders.CreationDate) AS date,
                            DAYOFWEEK(documentsheaders.CreationDate) - 1 AS week_day,
                            DAY(documentsheaders.CreationDate) AS day,
                            MONTH(documentsheaders.CreationDate) AS month,
                            YEAR(documentsheaders.CreationDate) AS year,
                            SUM(CASE
                                    WHEN documentsheaders.cashierflow = 1 THEN documentsheaders.Total
                                    WHEN documentsheaders.cashierflow = 2 THEN - documentsheaders.Total
                                    ELSE 0.00
                                END) AS total
                        FROM
                            documentsheaders inner join xconfigdocumentstypes on documentsheaders.documenttypeid=xconfigdocumentstypes.id
                        WHERE
                            MONTH(documentsheaders.CreationDate) = MONTH(@sessiondate)
                                AND YEAR(documentsheaders.CreationDate) = YEAR(@sessiondate)
                                AND xconfigdocumentstypes.documenttype = 0
                        GROUP BY date
                        ORDER BY date;"
            };
        }

        /// <summary>
        /// Works in three passes: a zero-total entry for every day of the session month, then
        /// totals copied from matching query rows, then both output lists. A 30-day month thus
        /// yields 30 rows whatever the query returned; only the date and total columns are read
        /// back.
        /// </summary>
        public override System.Collections.IList GetValuesFromDataTable(System.Data.DataTable data)
        {
            // Fresh lists, so a repeated call does not append to earlier results.
            _values = new List<MonthDailySalesData>();
            _widgetValues = new List<Dictionary<string, object>>();

            Dictionary<DateTime, MonthDailySalesData> dateSales = new Dictionary<DateTime, MonthDailySalesData>();

            // DaysInMonth covers leap years, giving 28 or 29 days for February; keys are at
            // midnight, so a query date that carried a time part would match no key.
            for (int day = 1; day <= DateTime.DaysInMonth(_sessionDate.Value.Year, _sessionDate.Value.Month); day++)
            {
                DateTime currDate = new DateTime(_sessionDate.Value.Year, _sessionDate.Value.Month, day);
                dateSales.Add(currDate, new MonthDailySalesData
                {
                    date = currDate,
                    month = currDate.Month,
                    year = currDate.Year,
                    day = currDate.Day,
                    week_day = (int)currDate.DayOfWeek
                });
            }

            for (var i = 0; i < data.Rows.Count; i++)
            {
                var row = data.Rows[i];
                // Rows with a null date are skipped, and dates outside the generated days are
                // ignored rather than added.
                if (!row.IsNull("date"))
                {
                    var currDate = row.Field<DateTime>("date");
                    if (dateSales.ContainsKey(row.Field<DateTime>("date")) && !row.IsNull("total"))
                    {
                        // Assignment, not addition: the query groups by date, so each day arrives
                        // at most once.
                        dateSales[currDate].total = row.Field<decimal>("total");
                    }
                }
            }

            // Both lists grow together, so index i describes the same day in each.
            foreach (MonthDailySalesData dateSale in dateSales.Values)
            {
                _values.Add(dateSale);
                // Keys are the same strings used as Name in MonthDailySales.ValuesConfiguration;
                // renaming one side without the other breaks that correspondence.
                var data_dict = new Dictionary<string, object>();
                data_dict.Add("date", dateSale.date);
                data_dict.Add("week_day", dateSale.week_day);
                data_dict.Add("day", dateSale.day);
                data_dict.Add("month", dateSale.month);
                data_dict.Add("year", dateSale.year);
                data_dict.Add("total", dateSale.total);
                _widgetValues.Add(data_dict);
            }

            return _values;
        }

        /// <summary>
        /// Replaces only the typed list; WidgetValues keeps what the last GetValuesFromDataTable
        /// built. The cast throws InvalidCastException for any other list type.
        /// </summary>
        public override void SetValues(System.Collections.IList values)
        {
            _values = (List<MonthDailySalesData>)values;
        }
    }
    public class MonthDailySales : CloudWidgetBase
    {
        MonthDailySalesReport report = new MonthDailySalesReport();
        public override ReportBase Report
        {
            get { return report; }
        }

        public override string Name
        {
            get { return "MonthDailySales"; }
        }

        public override WidgetTypeId Type
        {
            get { return WidgetTypeId.GRID; }
        }
        public override IWidgetConfiguration Configuration
        {
            get
            {
                return new WidgetConfiguration
                {
                    ShowLabel = true,
                    SupportsConfig = false,
                    SupportsRefresh = true
                };
            }
        }

        /// <summary>
        /// Returns the report's current list, which each GetValuesFromDataTable run replaces, so a
        /// reference held from an earlier read keeps the older rows.
        /// </summary>
        public override List<Dictionary<string, object>> Values
        {
            get
            {
                return report.WidgetValues;
            }
        }

        /// <summary>
        /// One group of five entries; only total is currency, formatted with DataFormat EUR.
        /// </summary>
        public override List<List<IWidgetValueConfiguration>> ValuesConfiguration
        {
            get
            {
                return new List<List<IWidgetValueConfiguration>>
                {
                    new List<IWidgetValueConfiguration>
                    {
                        new WidgetValueConfiguration
                        {
                            DisplayName=Language.Translate(35103),
                            DataType = WidgetValueDataKind.DATE,
                            Name = "date",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty=true
                        },
                        new WidgetValueConfiguration
                        {
                            DisplayName=Language.Translate(45310),
                            DataType = WidgetValueDataKind.FLOAT,
                            Name = "week_day",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty=true
                        },
                        new WidgetValueConfiguration
                        {
                            DisplayName=Language.Translate(35104),
                            DataType = WidgetValueDataKind.FLOAT,
                            Name = "day",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty=true
                        },
                        new WidgetValueConfiguration
                        {
                            DisplayName=Language.Translate(39393),
                            DataType = WidgetValueDataKind.FLOAT,
                            Name = "month",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty=true
                        },
                        new WidgetValueConfiguration
                        {
                            DisplayName=Language.Translate(40044),
                            DataType = WidgetValueDataKind.CURRENCY,
                            Name = "total",
                            DataFormat="EUR",
                            DisplayType = WidgetValueDisplayKind.BOLD,
                            ShowEmpty=true
                        }
                    }
                };
            }
        }

    }
}
