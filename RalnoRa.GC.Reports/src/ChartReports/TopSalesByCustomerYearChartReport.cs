/*
 * Charts the customers with the largest net sales since the start of the current year, as a
 * rotated stacked bar chart. The constructor prepares the columns and a Limit parameter. Refresh
 * executes GetQuery through ReportDataProvider with the parameter groups and hands the table to
 * GetValuesFromDataTable, which replaces both the bound value list and the single chart series.
 * The year start is computed from the local clock on every GetQuery call, so a refresh in a new
 * year moves the window forward.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.ChartReports
{
    [ClassTranslation( 35326 )]
    [ReportDataType( typeof( TopSalesByCustomerYearData ) )]
    public class TopSalesByCustomerYearChartReport : ChartReport
    {
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Row limit formatted straight into the LIMIT clause; its value is used as given, with no
        /// substitute for 0.
        /// </summary>
        private ReportParameter<int> _limit;

        private string _chartName = Language.Translate( 35326 ); // "Top sales by customer year"
        private string _description = "TopSalesByCustomerYear";
        private DiagramType _diagramType = DiagramType.XYBar;
        private SeriesType _seriesType = SeriesType.StackedBar;
        private string _argumentDataMember = "Customer";
        private string _valueDataMember = "Total";
        private string _displayName = Language.Translate( 35326 ); // "Top sales by customer year"
        private bool _showLegend = true;

        private MyNumericFormat _myNumericFormat = MyNumericFormat.Real;
        private bool _showSeriesLabel = true;
        private MyPointView _myPointView = MyPointView.Values;

        private List<TopSalesByCustomerYearData> _values = new List<TopSalesByCustomerYearData>();
        private List<ChartSeries> _series = new List<ChartSeries>();

        public TopSalesByCustomerYearChartReport()
        {
            AutoGenerate = true;
            // Built once from the attributes on TopSalesByCustomerYearData and returned by Columns
            // unchanged.
            _columns = ( typeof( TopSalesByCustomerYearData ) ).GetColumns();

            _limit = new ReportParameter<int>()
            {
                Caption = Language.Translate(43412), // Limit
                Name = "Limit",
                AllowConfig = true,
                ShowOnWidget = true,
                Value = 10
            };

            // The group is what Refresh passes to ExecuteQuery along with the query.
            ParameterGroups.Add( new ReportParameterGroup( Language.Translate( 4318 ) ) // Default parameters
            {
                Parameters = new List<ReportParameter>( 1 ) { _limit }
            } );
        }

        #region ChartReport members

        public override string ChartName { get { return _chartName; } }

        public override string Description { get { return _description; } }

        public override DiagramType DiagramType { get { return _diagramType; } }

        public override SeriesType SeriesType { get { return _seriesType; } }

        public override string ArgumentDataMember { get { return _argumentDataMember; } }

        public override string ValueDataMember { get { return _valueDataMember; } }

        public override string DisplayName { get { return _displayName; } }

        public override bool ShowLegend { get { return _showLegend; } }

        public override MyNumericFormat MyNumericFormat { get { return _myNumericFormat; } }

        public override bool ShowSeriesLabel { get { return _showSeriesLabel; } }

        public override MyPointView MyPointView { get { return _myPointView; } }

        public override bool Rotated { get { return true; } }

        #endregion

        #region Report members

        public override string Name
        {
            get
            {
                return _chartName;
            }
        }

        public override System.Collections.IList Values
        {
            get
            {
                return _values;
            }
        }

        public override Type ValuesType
        {
            get
            {
                return typeof(TopSalesByCustomerYearData);
            }
        }

        public override ObservableCollection<RalnoRa.Framework.Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        #endregion

        #region Public methods

        public override void Refresh()
        {
            // The query is rebuilt on each call, which also recomputes the year start. A null
            // table keeps the previous _values, but ReportRefreshed is still raised.
            DataTable data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), this.ParameterGroups);

            if (data != null)
            {
                _values = (List<TopSalesByCustomerYearData>)GetValuesFromDataTable(data);
            }

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        public override ReportQuery GetQuery()
        {
            string initDate;

            DateTime startDate = DateTime.Now;
            
            // Keeps only the year of the local clock and builds January 1 of it, so a refresh on
            // any day counts sales from that year's first day onward.
            startDate = new DateTime(startDate.Year, 01, 01);
            // The yyyy-MM-dd form is the text wrapped by Date() in the filter below.
            initDate = startDate.ToString("yyyy-MM-dd");

            // Each document line's net amount, rounded to two places, counts as positive when its
            // document type's CashierFlow is 1 and as negative when it is 2; lines of 500.00 and
            // 120.00 with those flows give 380.00. The left join keeps lines with no matching
            // entity, whose name then comes back null. The filter keeps document type 0 with a
            // nonzero CashierFlow and lines closed on or after the year start, sorted by Total
            // descending and cut to the limit.
            ReportQuery query = new ReportQuery
            {
                Sql = string.Format(@"select
                            documentsbodys.EntityKeyId,
	                    	entities.Name,
	                    	sum(case
	                    		when xconfigdocumentstypes.CashierFlow = 1 then round(documentsbodys.TotalNetAmount, 2)
	                    		when xconfigdocumentstypes.CashierFlow = 2 then -round(documentsbodys.TotalNetAmount, 2)
	                    		else 0
	                    		end) as Total
	                    from
	                    	documentsbodys
	                    		inner join 
	                    	xconfigdocumentstypes ON xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
	                    	    left join
	                    	entities on entities.KeyId = documentsbodys.EntityKeyId
                        " +
                       ReportQuery.WHERE_CLAUSE +
                        @"
	                    group by entities.KeyId, entities.Name, entities.Salesman, entities.PostalCode                      
	                    order by Total desc limit {0};", _limit.Value),
                WhereClause = "where " +
                              "xconfigdocumentstypes.DocumentType = 0 and " +
                              "xconfigdocumentstypes.CashierFlow <> 0 and " +
                              "documentsbodys.CloseDate >= Date('" + initDate + "')",
                DataTableName = "TopSalesByCustomerYearReportChart"
            };

            return query;
        }

        public override System.Collections.IList GetValuesFromDataTable(DataTable data)
        {
            List<TopSalesByCustomerYearData> list = new List<TopSalesByCustomerYearData>();

            // Replaced on every call so the series reflects only this table.
            _series = new List<ChartSeries>();

            try
            {
                ChartSeries chartSeries = new ChartSeries();
                chartSeries.DisplayName = this.DisplayName;
                chartSeries.ArgumentDataMember = this.ArgumentDataMember;
                chartSeries.ValueDataMember = this.ValueDataMember;

                for (int i = 0; i < data.Rows.Count; i++)
                {
                    DataRow row = data.Rows[i];

                    TopSalesByCustomerYearData customerAnnualSales = new TopSalesByCustomerYearData();

                    // Columns 0, 1 and 2 are the entity key, name and Total; a null cell keeps the
                    // property default, and a non-decimal Total throws InvalidCastException.
                    if (row.IsNull(0) == false)
                    {
                        customerAnnualSales.KeyId = (string)row[0];
                    }

                    if (row.IsNull(1) == false)
                    {
                        customerAnnualSales.Customer = (string)row[1];
                    }

                    if (row.IsNull(2) == false)
                    {
                        customerAnnualSales.Total = (decimal)row[2];
                    }

                    // Every row is kept, including zero totals. Inserting at index 0 reverses the
                    // order, so the series runs from the smallest to the largest Total while the
                    // list keeps the descending order.
                    chartSeries.Values.Insert(0,customerAnnualSales);
                    list.Add(customerAnnualSales);
                }

                this._series.Add(chartSeries);
            }
            catch (System.Exception ex)
            {
                // Any failure while mapping is logged and then rethrown to the caller.
                Log.Write(ex);
                throw ex;
            }

            return list;
        }

        public override string ColumnGenerator
        {
            get
            {
                // Selects the column generator by this fixed name.
                return "columnGeneratorStyleWithWidth";
            }
        }

        public override string ReportGuid
        {
            get { return "34412877-792F-410E-8CC0-621DA16D94AE"; }
        }

        public override List<ChartSeries> Series
        {
            get { return _series; }
        }

        public override void SetValues(System.Collections.IList values)
        {
            // Only a List<TopSalesByCustomerYearData> is accepted; any other IList throws
            // InvalidCastException.
            _values = (List<TopSalesByCustomerYearData>)values;
        }
    }

    #endregion

    #region Model classes

    /// <summary>
    /// The attributes on each property describe its grid column: header text, width, numeric
    /// sorting for KeyId, an entity link for Customer and amount display for Total. The constructor
    /// passes this type to GetColumns.
    /// </summary>
    public class TopSalesByCustomerYearData
    {
        [DisplayNameLocalized(35167)] // Code
        [ColumnWidth( 75 )]
        [ColumnCustomSort( ColumnCustomSort.ColumnCustomSortMode.Numeric )]
        public string KeyId { get; set; }

        [DisplayNameLocalized(35168)] // "Customer"
        [ColumnWidth( 150 )]
        [EntityLinkCellTemplate( typeof( Entity ), "KeyId" )]
        [EntityType( typeof( Entity ), "EntityKeyId", true )]
        public string Customer { get; set; }

        [DisplayNameLocalized(35172)] // "Total"
        [AmountCellTemplate]
        [ColumnWidth( 75 )]
        public decimal Total { get; set; }
    }

    #endregion
}
