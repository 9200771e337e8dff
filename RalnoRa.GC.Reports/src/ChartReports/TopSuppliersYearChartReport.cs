/*
 * Ranks entities by the signed net amount of their document lines closed since the start of the
 * current year, keeping the ten largest. The query and its limit are fixed and no parameters are
 * registered, so Refresh passes the base ParameterGroups to ReportDataProvider as they are.
 * GetValuesFromDataTable maps each result row by position into TopSuppliersYearData and rebuilds
 * the single chart series. Values and Series only match after a Refresh, since SetValues replaces
 * Values alone. The same row type defines the table columns through GetColumns in the constructor.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using Language = RalnoRa.Utils.Localization.Language;

namespace RalnoRa.GC.Reports.ChartReports
{
    /// <summary>
    /// One row of the yearly ranking. KeyId is filled by GetValuesFromDataTable from the key column
    /// the query selects.
    /// </summary>
    public class TopSuppliersYearData
    {
        /// <summary>
        /// Supplier's link template refers to this property by the name "KeyId", so renaming it
        /// means changing that string as well.
        /// </summary>
        [DisplayNameLocalized(32232), ColumnWidth(75), ColumnCustomSort]
        public string KeyId { get; set; }

        /// <summary>
        /// Receives entities.Name. It stays null for document lines whose entity key matched no
        /// entity, because the query left-joins entities.
        /// </summary>
        [DisplayNameLocalized(35168), ColumnWidth(150), EntityLinkCellTemplate(typeof(Entities.Entity), "KeyId"), EntityType(typeof(Entities.Entity), "EntityKeyId", true)]
        public string Supplier { get; set; }

        /// <summary>
        /// Stays zero when the Total cell is null.
        /// </summary>
        [DisplayNameLocalized(35172), AmountCellTemplate, ColumnWidth(75)]
        public decimal Total { get; set; }
    }

    [ClassTranslation(32930)]
    [ReportDataType(typeof(TopSuppliersYearData))]
    public class TopSuppliersYearChartReport : ChartReport
    {
        private ObservableCollection<Column> _columns;
        string _chartName = Language.Translate(32930);
        string _description = "TopSalesByCustomerYear";
        DiagramType _diagramType = DiagramType.XYDiagram;
        SeriesType _seriesType = SeriesType.Bar;
        string _argumentDataMember = "Supplier";
        string _valueDataMember = "Total";
        string _displayName = Language.Translate(32930);
        bool _showLegend = true;
        MyNumericFormat _myNumericFormat = MyNumericFormat.Number;
        bool _showSeriesLabel = true;
        MyPointView _myPointView = MyPointView.Values;
        /// <summary>
        /// Starts empty so Values is never null before the first Refresh.
        /// </summary>
        List<TopSuppliersYearData> _values = new List<TopSuppliersYearData>();
        private List<ChartSeries> _series = new List<ChartSeries>();

        public TopSuppliersYearChartReport()
        {
            AutoGenerate = true;
            // The only setup step. No limit parameter is added, so the top-ten size can only be
            // changed inside GetQuery.
            _columns = typeof(TopSuppliersYearData).GetColumns();
        }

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
        public override string Name { get { return Language.Translate(43427); } }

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
                return typeof(TopSuppliersYearData);
            }
        }

        public override ObservableCollection<Column> Columns => _columns;

        public override void Refresh()
        {
            DataTable data;

            data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            // A null table keeps the previous rows, yet ReportRefreshed is still raised.
            // Conversion errors escape Refresh uncaught and skip the event.
            if (data != null)
                _values = GetValuesFromDataTable(data).Cast<TopSuppliersYearData>().ToList();

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override ReportQuery GetQuery()
        {
            string date;
            DateTime now = DateTime.Now;

            // The cut-off is 1 January of the current local year, written as yyyy-MM-dd for the
            // Date() call in the filter; a run anywhere in year Y filters on 'Y-01-01'.
            now = new DateTime(now.Year, 1, 1);
            date = now.ToString("yyyy-MM-dd");

            // Lines with CashierFlow 2 count positive and lines with CashierFlow 1 count negative.
            // Lines whose entity key finds no entity all fall into one group with null Name and
            // KeyId. The WhereClause keeps document type 1 with a non-zero CashierFlow, closed on
            // or after the cut-off.
            return new ReportQuery
            {
                Sql = $@"select
	                    	entities.Name,
	                    	sum(case
	                    		when xconfigdocumentstypes.CashierFlow = 1 then -round(documentsbodys.TotalNetAmount, 2)
	                    		when xconfigdocumentstypes.CashierFlow = 2 then round(documentsbodys.TotalNetAmount, 2)
	                    		else 0
	                    		end) as Total,
	                    	entities.KeyId
	                    from
	                    	documentsbodys
	                    		inner join 
	                    	xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
	                    	    left join
	                    	entities on entities.KeyId = documentsbodys.EntityKeyId
						{ReportQuery.WHERE_CLAUSE}
	                    group by entities.KeyId, entities.Name, entities.Salesman, entities.PostalCode                      
	                    order by Total desc limit 10;",

                WhereClause = $"where xconfigdocumentstypes.DocumentType = 1 and xconfigdocumentstypes.CashierFlow <> 0 and documentsbodys.CloseDate >= Date('{date}') ",

                DataTableName = "TopSalesByCustomerYearReportChart"
            };
        }

        /// <summary>
        /// Column 0 is entities.Name, column 1 is Total and column 2 is entities.KeyId. Any change to the select list must keep
        /// this order.
        /// </summary>
        public override System.Collections.IList GetValuesFromDataTable(DataTable data)
        {
            List<TopSuppliersYearData> values = new List<TopSuppliersYearData>();
            // Reset before the try, so a failed conversion leaves Series empty instead of the
            // previous series.
            _series = new List<ChartSeries>();

            try
            {
                var serie = new ChartSeries
                {
                    DisplayName = DisplayName,
                    ArgumentDataMember = ArgumentDataMember,
                    ValueDataMember = ValueDataMember
                };

                for (int i = 0; i < data.Rows.Count; i++)
                {
                    var row = data.Rows[i];
                    TopSuppliersYearData value = new TopSuppliersYearData();
                    // Name and Total are cast directly and throw on any other cell type; the error
                    // is logged and rethrown below. KeyId goes through Convert.ToString, so a
                    // non-string key column is accepted too.
                    if (!row.IsNull(0))
                        value.Supplier = (string)row[0];

                    if (!row.IsNull(1))
                        value.Total = (decimal)row[1];

                    if (!row.IsNull(2))
                        value.KeyId = Convert.ToString(row[2]);

                    // Inserting at the front reverses the query's descending order for the series
                    // only. Totals 900, 400, 50 give values 900,400,50 and series 50,400,900.
                    serie.Values.Insert(0, value);
                    values.Add(value);
                }

                _series.Add(serie);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
            return values;
        }

        public override string ReportGuid => "F77636E2-8D5E-4C4C-9FBF-C121D35AE067";
        public override List<ChartSeries> Series => _series;

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";
        public override void SetValues(System.Collections.IList values)
        {
            // Replaces Values only; Series keeps the last series built by GetValuesFromDataTable.
            _values = values.Cast<TopSuppliersYearData>().ToList();
        }

    }
}
