/*
 * Shows budgets as a table of signed yearly totals, filtered by a year and an entity that the user
 * picks from two combo boxes. The constructor fills both lists from BudgetProvider and then warns
 * when the provider has no budgets. Refresh sends GetQuery to ReportDataProvider. The query adds
 * up the twelve monthly amounts M1 to M12 of each budget row, taking the sign from T1 to T12, and
 * GetValuesFromDataTable turns each row into a BudgetTableData. The chart members describe a line
 * chart of Total by Month, but the series list stays empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using System.Dynamic;
using System.Collections.ObjectModel;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using Localization = RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    /// <summary>
    /// A table row is one budget per entity and year, holding the signed sum of its twelve monthly
    /// amounts.
    /// </summary>
    public class BudgetTableData
    {
        /// <summary>
        /// Read by column name from the BudgetId column of businessaccountbudget.
        /// </summary>
        [DisplayNameLocalized(37691)]
        public Int32 BudgetId { get; set; }

        [DisplayNameLocalized(31804)]
        public String EntityDescription { get; set; }

        public String EntityId { get; set; }

        /// <summary>
        /// The budget year read from the table. Filtering compares the Year column with the year
        /// text picked in the combo box.
        /// </summary>
        [DisplayNameLocalized(10346)]
        public Int32 Year { get; set; }       

        /// <summary>
        /// The signed sum from the query: a month with type 1 adds its amount, type 2 subtracts it
        /// and any other type adds zero. So months of 100 (type 1) and 40 (type 2) give 60.
        /// </summary>
        [AmountWithDebitCreditCellTemplate("D", "C")]
        [DisplayNameLocalized(32088)]
        public Decimal Total { get; set; }

        /// <summary>
        /// Not set anywhere in this report, so it keeps its default of zero, as Deviation does.
        /// </summary>
        [AmountWithDebitCreditCellTemplate("D", "C")]
        [DisplayNameLocalized(32088)]
        public Decimal Balance { get; set; }

        [PercentageCellTemplate]
        [DisplayNameLocalized(37223)]
        public Decimal Deviation { get; set; }  
    }

    public class BudgetChartData
    {
        public String BudgetName { get; set; }
        
        /// <summary>
        /// Month and Total match the names that ArgumentDataMember and ValueDataMember return for
        /// the chart.
        /// </summary>
        public String Month { get; set; }
        
        [AmountCellTemplate]
        [DisplayNameLocalized(14467)]
        public Decimal Total { get; set; }
    }

    [ClassTranslation(20253)]
    [ReportDataType(typeof(BudgetTableData))]
    public class BudgetChartTableReport : ChartTableReport
    {
        /// <summary>
        /// Its Value is a position in ValueList, not a year; 0 stands for every year.
        /// </summary>
        private ReportParameterList<Int32> _budgetYears;
        /// <summary>
        /// Its Value is the entity description text itself. The translated "all" label turns the
        /// entity filter off.
        /// </summary>
        private ReportParameterList<String> _entityDescription;

        /// <summary>
        /// Series returns this list. Nothing adds to it, so the chart has no series.
        /// </summary>
        private List<ChartSeries> _chartValues = new List<ChartSeries>();
        private List<BudgetTableData> _tableValues = new List<BudgetTableData>();
        private ObservableCollection<Column> _columns;

        /// <summary>
        /// SetupParams runs first, because the parameter groups must exist before the report is
        /// used. WarnNoContent runs last, so the message is shown every time a report object is
        /// created.
        /// </summary>
        public BudgetChartTableReport()
            : base()
        {
            SetupParams();
            this.AutoGenerate = true;
            _columns = Utils.Extensions.GetColumns(typeof(BudgetTableData));
            WarnNoContent();
        }

        /// <summary>
        /// Shows an information message when the provider returns no budgets at all.
        /// </summary>
        private void WarnNoContent()
        {
            // Creates a new provider and reads the full list of budget years on each call. An
            // empty list triggers the message; any other count shows nothing.
            BudgetProvider _instance = new BudgetProvider();

            if (_instance.getFullBudgetList().Count <= 0)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Information, Localization.Language.Translate(34282), Localization.Language.Translate(43111));
            }
        }

        public override string ChartName
        {
            get { return Localization.Language.Translate(20253); }
        }
        public override string Description
        {
            get { return "BudgetChartTable"; }
        }
        public override RalnoRa.Framework.Charts.DiagramType DiagramType
        {
            get { return RalnoRa.Framework.Charts.DiagramType.XyDiagram; }
        }
        public override RalnoRa.Framework.Charts.SeriesType SeriesType
        {
            get { return SeriesType.Line; }
        }
        /// <summary>
        /// The chart takes its X argument from Month and its Y value from Total, matching the
        /// BudgetChartData properties.
        /// </summary>
        public override string ArgumentDataMember
        {
            get { return "Month"; }
        }
        public override string ValueDataMember
        {
            get { return "Total"; }
        }
        public override string DisplayName
        {
            get { return Localization.Language.Translate(20253); }
        }
        public override List<ChartSeries> Series
        {
            get { return _chartValues; }
        }
        public override RalnoRa.Framework.Charts.MyNumericFormat MyNumericFormat
        {
            get { return RalnoRa.Framework.Charts.MyNumericFormat.FixedPoint; }
        }
        public override Boolean ShowSeriesLabel
        {
            get { return false; }
        }
        public override MyPointView MyPointView
        {
            get { return MyPointView.Values; }
        }
        public override String Name
        {
            get { return Localization.Language.Translate(43112); }
        }
        public override System.Collections.IList Values
        {
            get { return _tableValues; }
        }

        public override Type ValuesType
        {
            get { return typeof(BudgetTableData); }
        }

        /// <summary>
        /// A fresh column set is built on every read, and the _columns field is not used here.
        /// </summary>
        public override ObservableCollection<Column> Columns
        {
            get
            {
                return Utils.Extensions.GetColumns(typeof(BudgetTableData));
            }
        }

        public override void Refresh()
        {
            // The query and the current parameter groups go to the shared data provider, which
            // fills in the @ placeholders.
            DataTable datatable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);
            
            if (datatable != null)
            {
                // A null table leaves the previous rows in place, but ReportRefreshed is still
                // raised.
                _tableValues = GetValuesFromDataTable(datatable) as List<BudgetTableData>;
            }

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }
        
        public override ReportQuery GetQuery()
        {
            // The entity filter is added only when the selection differs from the translated "all"
            // entry that populateEntityDescription puts first.
            String entityClause = _entityDescription.Value != Localization.Language.Translate(4223) ? " EntityDescription = " + _entityDescription.ParamHolder + " " : String.Empty;
            // Value is a position in ValueList, not a year: 0 is the "all" entry and 1..n map to
            // the budget years, so the year text is looked up by that position and placed straight
            // into the SQL.
            String yearsClause = _budgetYears.ParamValue != "0" ? "Year = " + _budgetYears.ValueList[_budgetYears.Value].Value + " " : String.Empty;
            
            // Stays empty when neither filter applies, so the query then reads every budget row.
            String whereClause = ""; 

            // Builds " WHERE a AND b", " WHERE a" or " WHERE b", or leaves the clause empty when
            // neither filter applies; the query then substitutes it at ReportQuery.WHERE_CLAUSE.
            if(entityClause != String.Empty || yearsClause != String.Empty)
            {
                whereClause += " WHERE ";
                
                // The entity clause comes first, so with both filters the result is " WHERE
                // EntityDescription = @entityDescription AND Year = 2023 ".
                whereClause += entityClause != String.Empty ? entityClause : String.Empty;
                if (yearsClause != String.Empty && entityClause != String.Empty)
                    whereClause += " AND "+ yearsClause;
                else
                    whereClause += yearsClause;
            }

            // The twelve CASE blocks have the same shape and differ only in their month index; the
            // Total alias must match the column name that GetValuesFromDataTable reads.
            return new ReportQuery
            {
                Sql = @"SELECT BudgetId, EntityDescription, EntityId, Year,
                        ( 
                          case
                            when T1 = 1 then M1
                            when T1 = 2 then -1 * M1
                            else 0.000 
                          end 
                          + case
                            when T2 = 1 then M2
                            when T2 = 2 then -1 * M2
                            else 0.000 
                          end 
                          +  case
                            when T3 = 1 then M3
                            when T3 = 2 then -1 * M3
                            else 0.000 
                          end 
                          +  case
                            when T4 = 1 then M4
                            when T4 = 2 then -1 * M4
                            else 0.000 
                          end 
                          +  case
                            when T5 = 1 then M5
                            when T5 = 2 then -1 * M5
                            else 0.000 
                          end 
                          +  case
                            when T6 = 1 then M6
                            when T6 = 2 then -1 * M6
                            else 0.000 
                          end 
                          +  case
                            when T7 = 1 then M7
                            when T7 = 2 then -1 * M7
                            else 0.000 
                          end 
                          +  case
                            when T8 = 1 then M8
                            when T8 = 2 then -1 * M8
                            else 0.000 
                          end 
                          +  case
                            when T9 = 1 then M9
                            when T9 = 2 then -1 * M9
                            else 0.000 
                          end 
                          +  case
                            when T10 = 1 then M10
                            when T10 = 2 then -1 * M10
                            else 0.000 
                          end 
                          +  case
                            when T11 = 1 then M11
                            when T11 = 2 then -1 * M11
                            else 0.000 
                          end 
                          +  case
                            when T12 = 1 then M12
                            when T12 = 2 then -1 * M12
                            else 0.000 
                          end 
                          )as Total
                        FROM businessaccountbudget
                        " + ReportQuery.WHERE_CLAUSE + ";",
                WhereClause = whereClause,
                DataTableName = "businessaccountbudget"
            };
        }
        /// <summary>
        /// Any conversion error is logged and thrown again, so a bad row fails the whole refresh
        /// instead of returning only part of the list.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            // A new list on each call; no rows gives an empty list, not null.
            List<BudgetTableData> items = new List<BudgetTableData>();

            try
            {
                for (int i = 0; i < data.Rows.Count; ++i)
                {
                    BudgetTableData budgetData = new BudgetTableData();

                    DataRow dr = data.Rows[i];
                    // Columns are looked up by name, so they must keep the names in the SELECT
                    // list, but their order may change.
                    if (!dr.IsNull("BudgetId"))
                    {
                        // Each value goes to text and back through Convert. A null column is
                        // skipped and keeps its default, for example Year 0.
                        budgetData.BudgetId = Convert.ToInt32(dr["BudgetId"].ToString());
                    }

                    if (!dr.IsNull("EntityDescription"))
                    {
                        budgetData.EntityDescription = dr["EntityDescription"].ToString();
                    }

                    if (!dr.IsNull("EntityId"))
                    {
                        budgetData.EntityId = dr["EntityId"].ToString();
                    }

                    if (!dr.IsNull("Year"))
                    {
                        budgetData.Year = Convert.ToInt32(dr["Year"].ToString());
                    }
                  
                    if (!dr.IsNull("Total"))
                    {
                        // A negative total, such as -150.000, converts as it is, keeping the sign
                        // that the query applied.
                        budgetData.Total = Convert.ToDecimal(dr["Total"].ToString());
                    }
                                 
                    items.Add(budgetData);
                }
            }
            catch (Exception e)
            {
                // The exception is written to the log before it is thrown again, so the caller
                // still sees the failure.
                Log.Write(e);
                throw e;
            }

            return items;
        }

        /// <summary>
        /// Only notifies listeners; nothing is queried and _chartValues is not changed.
        /// </summary>
        public override void RefreshChart()
        {
            if (ReportChartRefreshed != null)
                ReportChartRefreshed(this, EventArgs.Empty);
        }

        private ReportQuery GetChartQuery()
        {
            return new ReportQuery
            {
            };
        } 
        /// <summary>
        /// The chart side yields no series: RefreshChart only raises the event and the series list
        /// stays empty.
        /// </summary>
        public override IList GetChartValuesFromDataTable(DataTable data)
        {
            // Returns null rather than an empty list, so callers have to allow for no chart rows.
            return null;
        }

        private void SetupParams()
        {
            // Starts at 0, the every-year entry, so a new report has no year filter.
            _budgetYears = new ReportParameterList<Int32>
            {
                Name = "BudgetYears",
                Description = Localization.Language.Translate(10346),
                Caption = Localization.Language.Translate(10346),
                CaptionWidth = 40,
                ParamHolder = "@BusinessAccount",
                Value = 0,
                Dynamic = false,
                ValueWidth = 100,
                ValueList = populateBudgetYears(),
                ViewType = ReportParameter.ParameterViewType.ComboBox
            };
            
            // Starts on the translated "all" entry, so a new report has no entity filter.
            _entityDescription = new ReportParameterList<String>
            {
                Name = "EntityDescription",
                Description = Localization.Language.Translate(31804),
                Caption = Localization.Language.Translate(31804),
                CaptionWidth = 140,
                ParamHolder = "@entityDescription",
                Value = Localization.Language.Translate(4223),
                Dynamic = false,
                ValueWidth = 100,
                ValueList = populateEntityDescription(),
                ViewType = ReportParameter.ParameterViewType.ComboBox 
            };
            // The year group is added before the entity group, and this order sets the order of
            // the parameter groups.
            ParameterGroups.Add(new ReportParameterGroup("param2")
            {
                ShowGroupBoxBorder = false,
                Parameters = new List<ReportParameter>(1) { _budgetYears }
            });
            ParameterGroups.Add(new ReportParameterGroup("param1")
            {
                Parameters = new List<ReportParameter>(1) { _entityDescription }
            });
        }

        /// <summary>
        /// Entry 0 is the "all years" choice; entries 1..n hold the budget years in provider order,
        /// and GetQuery relies on this index-to-year layout.
        /// </summary>
        private List<KeyValuePair<Int32, String>> populateBudgetYears()
        {
            List<KeyValuePair<Int32, String>> res = new List<KeyValuePair<Int32, String>>();
            // Key 0 with its translated label is the entry that turns the year filter off.
            res.Add(new KeyValuePair<Int32, String>(0, Localization.Language.Translate(14412)));

            BudgetProvider _instance = new BudgetProvider();
            List<Int32> budgetsYearsList = _instance.getFullBudgetList();
            
            // Keys start at 1, so each year sits at the position equal to its key. If the provider
            // returns 2022 and 2023, the list is (0, label), (1, "2022"), (2, "2023"), and Value 2
            // gives "Year = 2023".
            for (Int32 i = 1; i <= budgetsYearsList.Count; i++)
            {
                res.Add(new KeyValuePair<Int32, String>(i, budgetsYearsList[i - 1].ToString()));
            }          
            return res;
        }

        /// <summary>
        /// The first entry, a translated "all" label, serves as both key and text; GetQuery
        /// compares against that same translated string.
        /// </summary>
        private List<KeyValuePair<String, String>> populateEntityDescription()
        {
            List<KeyValuePair<String, String>> res = new List<KeyValuePair<String, String>>();
            res.Add(new KeyValuePair<String, String>(Localization.Language.Translate(4223), Localization.Language.Translate(4223)));

            BudgetProvider _instance = new BudgetProvider();
            // Key and text are the same description, so the selected Value is the text that is
            // compared with EntityDescription.
            List<String> budgetEntityDescriptionsList = _instance.getEntityDescriptionList();

            for (Int32 i = 1; i <= budgetEntityDescriptionsList.Count; i++)
            {
                res.Add(new KeyValuePair<String, String>(budgetEntityDescriptionsList[i - 1].ToString(), budgetEntityDescriptionsList[i - 1].ToString()));
            }
            return res;
        }
        /// <summary>
        /// The cast throws InvalidCastException when the list passed in is not a
        /// List&lt;BudgetTableData&gt;.
        /// </summary>
        public override void SetValues(IList values)
        {
            _tableValues = (List<BudgetTableData>)values;
        }
        public override String ReportGuid => "F35F93E4-1924-4BBE-B09F-F8ACC29E42A5";
    }
}
