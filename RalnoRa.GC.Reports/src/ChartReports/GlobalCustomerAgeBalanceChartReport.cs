/*
 * Builds a pie chart of customer balances grouped by how many days have passed since each entry's
 * expiration date. Refresh runs GetQuery through the report data provider, passing no parameter
 * groups. GetValuesFromDataTable turns the single result row into up to five labelled points,
 * rebuilding _series and returning the list that Refresh stores in _values.
 * GlobalCustomerAgeBalanceData is the row type for both the chart points and the grid, and the
 * grid columns are read from its attributes. SetValues replaces _values directly, without going
 * through the query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.GC.Reports.ChartReports
{

    /// <summary>
    /// One row of the ageing chart: a bucket label and its summed balance.
    /// </summary>
    public class GlobalCustomerAgeBalanceData
    {
        /// <summary>
        /// This label is the chart argument, because _argumentDataMember names this property.
        /// </summary>
        [DisplayNameLocalized(35330)]
        [ColumnWidth(150)]
        public string Description { get; set; }

        /// <summary>
        /// This is the chart value named by _valueDataMember, and it holds the signed sum of one
        /// bucket.
        /// </summary>
        [DisplayNameLocalized(35331)]
        [AmountCellTemplate]
        [ColumnWidth(75)]
        public decimal Value { get; set; }
    }


    /// <summary>
    /// Pie of customer balances split by how many days they are past their expiration date.
    /// </summary>
    [ClassTranslation(35329)]
    public class GlobalCustomerAgeBalanceChartReport : ChartReport
    {

        private DiagramType _diagramType; 
        private SeriesType _seriesType; 

        private bool _showLegend;

        private ObservableCollection<Column> _columns;



        /// <summary>
        /// The translations are read once, when the report is constructed, so the language in
        /// effect then is the one used.
        /// </summary>
        private string _chartName = Language.Translate(35329);
        /// <summary>
        /// Unlike _chartName and _displayName, this is a fixed text that is not translated, and the
        /// Description property returns it as it is.
        /// </summary>
        private string _description = "GlobalCustomerAgeBalance";
        /// <summary>
        /// These two strings are passed to each ChartSeries as the property names to read. Renaming
        /// Description or Value in GlobalCustomerAgeBalanceData without updating them breaks the
        /// chart.
        /// </summary>
        private string _argumentDataMember = "Description";
        private string _valueDataMember = "Value";
        private string _displayName = Language.Translate(35329);

        private MyNumericFormat _myNumericFormat = MyNumericFormat.PointForValues;
        private bool _showSeriesLabel = true;
        private MyPointView _myPointView = MyPointView.PercentOfTotal;

        /// <summary>
        /// Starts empty, so Values is never null before the first refresh. Refresh and SetValues
        /// replace the list instead of changing it in place.
        /// </summary>
        private List<GlobalCustomerAgeBalanceData> _values = new List<GlobalCustomerAgeBalanceData>();
        /// <summary>
        /// Replaced with a new list on every GetValuesFromDataTable call, so the Series property
        /// returns the latest one. It stays empty until the first successful mapping.
        /// </summary>
        private List<ChartSeries> _series = new List<ChartSeries>();

        /// <summary>
        /// No report parameters are added, so the query runs with only its fixed WhereClause
        /// filter.
        /// </summary>
        public GlobalCustomerAgeBalanceChartReport() : base() 
        {
            AutoGenerate = true;
            _columns = typeof(GlobalCustomerAgeBalanceData).GetColumns();
           
        }

        public override string ChartName
        {
            get { 
                return _chartName; 
            }
        }

        public override string Description
        {
            get { 
                return _description;
            }
        }

        public override DiagramType DiagramType 
        {
            get {
                return _diagramType;
            }
        }

        public override SeriesType SeriesType
        {
            get { 
                return _seriesType;
            }
        }

        public override string ArgumentDataMember
        {
            get
            {
                return _argumentDataMember;
            }
        }

        public override string ValueDataMember
        {
            get
            {
                return _valueDataMember;
            }
        }

        public override string DisplayName
        {
            get
            {
                return _displayName;

            }
        }

        public override bool ShowLegend
        {
            get { 
                return _showLegend;
            }
        }

        public override MyNumericFormat MyNumericFormat
        {
            get
            {
                return _myNumericFormat;
            }
        }

        public override bool ShowSeriesLabel
        {
            get
            {
                return _showSeriesLabel;
            }
        }

        public override MyPointView MyPointView
        {
            get { 
                return _myPointView;
            }
        }

        /// <summary>
        /// This is translated on every read, while _chartName is fixed at construction. After a
        /// language change, Name and ChartName can therefore differ.
        /// </summary>
        public override string Name
        {
            get { 
                return Language.Translate(35329); 
            }
        }

        public override IList Values
        {
            get { return _values; }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(GlobalCustomerAgeBalanceData);
            }
        }

        public override ObservableCollection<Column> Columns
        {
            get { 
                return _columns; 
            }
        }

        public override void Refresh() 
        {
            // Runs without parameter groups and has no try/catch, so query or mapping errors
            // propagate to the caller.
            DataTable dt = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery());
            // A null table leaves the old _values in place, and ReportRefreshed is still raised
            // below.
            if (dt != null) 
            {
                _values = GetValuesFromDataTable(dt).Cast<GlobalCustomerAgeBalanceData>().ToList();
                
            }

            if (this.ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// The query returns one row of five sums, ordered as: not yet due, 0–30, 31–60, 61–90 and
        /// over 90 days overdue. GetValuesFromDataTable reads the columns by position, so that
        /// order must be kept.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // Each entry's diffDate is the number of days from its ExpirationDate to today. For
            // example, an entry that expired 45 days ago has diffDate 45 and falls in the third
            // sum (31–60). Type 'C' amounts are negated and 'D' amounts are added, so a bucket is
            // a net balance and can be negative. The filter requires documentsheaders.id to be
            // non-null, so the left join to documentsheaders keeps only matched rows. The test
            // entities.EntityType <> provider is false for NULL, so entries without a matching
            // entity are dropped too.
            return new ReportQuery
            {
                Sql = @"select  
                            sum(case 
                                when view1.diffDate < 0 then view1.Total
                                else 0
                            end), 
                            sum(case 
                                when view1.diffDate >= 0 and view1.diffDate <= 30 then view1.Total
                                else 0
                            end), 
                            sum(case 
                                when view1.diffDate > 30 and view1.diffDate <= 60 then view1.Total
                                else 0
                            end), 
                            sum(case 
                                when view1.diffDate > 60 and view1.diffDate <= 90 then view1.Total
                                else 0
                            end), 
                            sum(case 
                                when view1.diffDate > 90 then view1.Total
                                else 0
                            end)
                        from(
                        	select
                        		datediff(curdate(), checkingaccountcustomers.ExpirationDate) as diffDate,
                        		case when checkingaccountcustomers.Type = 'C' then -round(documentsheaders.duevalue, 2)
                        			 when checkingaccountcustomers.Type = 'D' then round(documentsheaders.duevalue, 2)
                        			 else 0
                        		end as Total
                            from 
                                checkingaccountcustomers
                        			inner join
                        		xconfigdocumentstypes on xconfigdocumentstypes.id = checkingaccountcustomers.documenttypeid 
                        			left join
                        		documentsheaders on documentsheaders.number = checkingaccountcustomers.docnumber 
                        						and documentsheaders.documenttypeid = checkingaccountcustomers.documenttypeid 
                        						and documentsheaders.serieid = checkingaccountcustomers.serieid
                                                and checkingaccountcustomers.Description = xconfigdocumentstypes.Description
			                        left join entities on entities.KeyId = checkingaccountcustomers.CustomerKeyId 
                            " + ReportQuery.WHERE_CLAUSE + @"
                        	) as view1;",
                WhereClause = @"where documentsheaders.duevalue > 0 
                        		and checkingaccountcustomers.CustomerKeyId <> '0'
                        		and documentsheaders.id is not null
                        		and (checkingaccountcustomers.Type = 'C' or checkingaccountcustomers.Type = 'D')
                                and entities.EntityType <> " + (int)EntityBE.TypeEntity.Provider + @"",
                DataTableName = "GlobalCustomerAgeBalanceReportChart"
            };
        }

        /// <summary>
        /// SUM over no rows yields NULL, so an empty ledger produces a row of nulls and those
        /// buckets are left out.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {

            List<GlobalCustomerAgeBalanceData> values = new List<GlobalCustomerAgeBalanceData>();
            _series = new List<ChartSeries>();

            try
            {

                // A single series holds every bucket, in the same order as the query's columns.
                ChartSeries series = new ChartSeries {
                    DisplayName = this.DisplayName,
                    ArgumentDataMember = this.ArgumentDataMember,
                    ValueDataMember = this.ValueDataMember
                };

                // Expects the aggregate query to return exactly one row. An empty table throws
                // here.
                DataRow row = data.Rows[0];
                // A new instance is created for each bucket. The same object goes into both
                // series.Values and the returned list, so changing a point changes both.
                GlobalCustomerAgeBalanceData ageBalance;
                if (!row.IsNull(0))
                {
                    ageBalance = new GlobalCustomerAgeBalanceData();
                    ageBalance.Description = Language.Translate(35176);
                    // The (decimal) cast unboxes the cell, so the provider must return these sums
                    // as decimal. Any other numeric type throws InvalidCastException.
                    ageBalance.Value = (decimal)row[0];
                    series.Values.Add(ageBalance);
                    values.Add(ageBalance);
                }

                // Only NULL is skipped. A bucket whose sum is exactly 0 still becomes a point with
                // value 0.
                if (!row.IsNull(1))
                {
                    ageBalance = new GlobalCustomerAgeBalanceData();
                    ageBalance.Description = Language.Translate(35178);
                    ageBalance.Value = (decimal)row[1];
                    series.Values.Add(ageBalance);
                    values.Add(ageBalance);
                }

                if (!row.IsNull(2))
                {
                    ageBalance = new GlobalCustomerAgeBalanceData();
                    ageBalance.Description = Language.Translate(35179);
                    ageBalance.Value = (decimal)row[2];
                    series.Values.Add(ageBalance);
                    values.Add(ageBalance);
                }

                if (!row.IsNull(3))
                {
                    ageBalance = new GlobalCustomerAgeBalanceData();
                    ageBalance.Description = Language.Translate(35180);
                    ageBalance.Value = (decimal)row[3];
                    series.Values.Add(ageBalance);
                    values.Add(ageBalance);
                }

                if (!row.IsNull(4))
                {
                    ageBalance = new GlobalCustomerAgeBalanceData();
                    ageBalance.Description = Language.Translate(35181);
                    ageBalance.Value = (decimal)row[4];
                    series.Values.Add(ageBalance);
                    values.Add(ageBalance);
                }

                // The series is added only after all five columns have been read. If an exception
                // occurs, _series stays as the empty list created above.
                _series.Add(series);

            }
            catch (Exception ex) 
            {
                Log.Write(ex);
                // Refresh has no catch, so after this exception is logged it reaches Refresh's
                // caller, and _values is left unchanged.
                throw (ex);
            }
            
            return values;
        }

        public override string ReportGuid
        {
            get
            {
                // A fixed identifier for this report, kept as a constant string.
                return "AE86F9DB-F348-4CB7-BB56-021EB7982E87";
            }
        }

        public override List<ChartSeries> Series => _series;

        /// <summary>
        /// Only _values changes here. _series keeps the points from the last GetValuesFromDataTable
        /// call, so the grid and the chart can show different data until the next refresh.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = values.Cast<GlobalCustomerAgeBalanceData>().ToList();
        }
    }
}
