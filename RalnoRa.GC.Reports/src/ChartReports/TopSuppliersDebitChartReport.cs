/*
 * Charts the suppliers with the largest open balance from checking-account movements, as a rotated
 * stacked bar chart. Construction builds the columns from TopSuppliersDebitData and a Limit
 * parameter. Refresh runs GetQuery through ReportDataProvider with the parameter groups, and
 * GetValuesFromDataTable maps the table into the bound value list and one chart series, skipping
 * zero totals. The query fixes the entity type to 2 and, in one branch of the document-type
 * condition, requires a default entity type of 1.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.ChartReports
{
    [ClassTranslation( 35331 )]
    [ReportDataType( typeof( TopSuppliersDebitData ) )]
    public class TopSuppliersDebitChartReport : ChartReport
    {
        /// <summary>
        /// Built once in the constructor and returned by Columns unchanged.
        /// </summary>
        private ObservableCollection<RalnoRa.Framework.Column> _columns;
        /// <summary>
        /// Row limit formatted directly into the LIMIT clause, with no substitute for 0.
        /// </summary>
        private ReportParameter<int> _limit;

        private string _chartName = Language.Translate( 35331 ); // "Top suppliers debt"
        private string _description = "TopSuppliersDebit";
        private DiagramType _diagramType = DiagramType.XYBar;
        private SeriesType _seriesType = SeriesType.StackedBar;
        private string _argumentDataMember = "Supplier";
        private string _valueDataMember = "Total";
        private string _displayName = Language.Translate( 35331 ); // "Top suppliers debt"
        private bool _showLegend = true;

        private MyNumericFormat _myNumericFormat = MyNumericFormat.Real;
        private bool _showSeriesLabel = true;
        private MyPointView _myPointView = MyPointView.Values;

        /// <summary>
        /// Replaced on every call to GetValuesFromDataTable, so Series shows only the latest table.
        /// </summary>
        private System.Collections.Generic.List<RalnoRa.GC.Reports.Model.ChartSeries> _series = new List<ChartSeries>();
        private List<TopSuppliersDebitData> _values = new List<TopSuppliersDebitData>();

        #region ChartReport Members

        public TopSuppliersDebitChartReport()
        {
            AutoGenerate = true;
            _columns = ( typeof( TopSuppliersDebitData ) ).GetColumns();

            _limit = new ReportParameter<int>()
            {
                Caption = Language.Translate(43412), // Limit
                Name = "Limit",
                AllowConfig = true,
                ShowOnWidget = true,
                Value = 10
            };

            // This group is what Refresh passes to ExecuteQuery.
            ParameterGroups.Add( new ReportParameterGroup( Language.Translate( 4318 ) ) // Default parameters
            {
                Parameters = new List<ReportParameter>( 1 ) { _limit }
            } );
        }

        public override string ChartName { get { return _chartName; } }
        public override string Description { get { return _description; } }
        public override DiagramType DiagramType { get { return _diagramType; } }
        public override SeriesType SeriesType { get { return _seriesType; } }
        public override string ArgumentDataMember { get { return _argumentDataMember; } }
        public override string ValueDataMember { get { return _valueDataMember; } }
        public override string DisplayName { get { return _displayName; } }
        public override bool ShowLegend { get { return _showLegend; } }
        public override bool Rotated { get { return true; } }
        public override MyNumericFormat MyNumericFormat { get { return _myNumericFormat; } }
        public override bool ShowSeriesLabel { get { return _showSeriesLabel; } }
        public override MyPointView MyPointView { get { return _myPointView; } }

        #endregion

        #region Report Members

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
                return typeof(TopSuppliersDebitData);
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
            // A null table keeps the previous _values, but ReportRefreshed is still raised.
            DataTable data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(),ParameterGroups);

            if (data != null)
            {
                _values = (List<TopSuppliersDebitData>)GetValuesFromDataTable(data);
            }

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Built fresh on each refresh, so a changed Limit applies on the next call.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // Per entity, type C movements subtract and type D movements add the header's due
            // value rounded to two places; D 250.00 and C 50.00 give 200.00. The select returns
            // four columns, with the entity Balance third, so Total sits at index 3. The filter
            // keeps positive due values from matched headers, active entities of type 2 other than
            // key '0', and movements of type C or D, sorted by Total descending and cut to the
            // limit.
            ReportQuery query = new ReportQuery
            {
                Sql = string.Format(@"select
                            checkingaccountcustomers.CustomerKeyId, 
		                    Entities.Name as CustomerName,
                            Entities.Balance as CustomerBalance,
		                    sum(case
			                    when checkingaccountcustomers.Type = 'C' then -round(documentsheaders.duevalue, 2)
			                    when checkingaccountcustomers.Type = 'D' then round(documentsheaders.duevalue, 2)
			                    else 0
			                    end) as Total
		                    from
			                    checkingaccountcustomers
				                    inner join
			                    Entities on checkingaccountcustomers.CustomerKeyId = Entities.KeyId
                                    inner join
                                EntitiesTypes on Entities.KeyId = EntitiesTypes.EntityKeyId
                                    inner join
			                    xconfigdocumentstypes on xconfigdocumentstypes.id = checkingaccountcustomers.documenttypeid 
				                    left join
			                    documentsheaders on documentsheaders.number = checkingaccountcustomers.docnumber 
									                    and documentsheaders.documenttypeid = checkingaccountcustomers.documenttypeid 
									                    and documentsheaders.serieid = checkingaccountcustomers.serieid
                                                        and checkingaccountcustomers.Description = xconfigdocumentstypes.Description
                        " +
                        ReportQuery.WHERE_CLAUSE +
                        @"
                        group by checkingaccountcustomers.CustomerKeyId
                        order by Total desc limit {0};", _limit.Value),
                WhereClause = "where documentsheaders.duevalue > 0 and checkingaccountcustomers.CustomerKeyId <> '0'" +
                              " and documentsheaders.id is not null and Entities.inactive = 0" +
                              " and EntitiesTypes.EntityTypeId = 2 and (checkingaccountcustomers.Type = 'C' or checkingaccountcustomers.Type = 'D')" +
                              " and (xconfigdocumentstypes.DocumentType = 0 or xconfigdocumentstypes.InvoiceType='RE' or (xconfigdocumentstypes.DefaultEntityType = 1" + 
                              " and xconfigdocumentstypes.DocumentType = 2 and xconfigdocumentstypes.InvoiceType='CC'))",
                DataTableName = "TopSuppliersDebitReportChart"
            };

            return query;
        }

        public override System.Collections.IList GetValuesFromDataTable(DataTable data)
        {
            List<TopSuppliersDebitData> list = new List<TopSuppliersDebitData>();

            // Fresh series list per call.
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

                    TopSuppliersDebitData topSuppliersDebit = new TopSuppliersDebitData();

                    // Column 0 is the key and column 1 the entity name, which fills Supplier.
                    // Column 2, the balance, is not read, and Total comes from column 3. A null
                    // cell keeps the default, and a non-decimal Total throws InvalidCastException.
                    if (row.IsNull(0) == false)
                    {
                        topSuppliersDebit.KeyId = (string)row[0];
                    }

                    if (row.IsNull(1) == false)
                    {
                        topSuppliersDebit.Supplier = (string)row[1];
                    }

                    if (row.IsNull(3) == false)
                    {
                        topSuppliersDebit.Total = (decimal)row[3];
                    }

                    // Exact zero totals are skipped. Inserting at index 0 reverses the rows, so
                    // the series runs from the smallest to the largest Total while the list keeps
                    // the query's descending order.
                    if(topSuppliersDebit.Total != decimal.Zero)
                    {
                        chartSeries.Values.Insert(0, topSuppliersDebit);
                        list.Add(topSuppliersDebit);
                    }
                }

                this._series.Add(chartSeries);
            }
            catch (System.Exception ex)
            {
                // Any mapping failure is logged and then rethrown to the caller.
                Log.Write(ex);
                throw ex;
            }

            return list;
        }

        public override List<ChartSeries> Series
        {
            get { return _series; }
        }

        public override void SetValues(System.Collections.IList values)
        {
            // Only a List<TopSuppliersDebitData> is accepted; any other IList throws
            // InvalidCastException.
            _values = (List<TopSuppliersDebitData>)values;
        }
        #endregion

        public override string ReportGuid
        {
            get { return "34EC9A0C-73FA-4B2F-82B7-69C8951C8630"; }
        }
    }

    #region Model classes

    /// <summary>
    /// The attributes on each property describe its grid column: header text, width, numeric
    /// sorting for KeyId, an entity link for Supplier and amount display for Total. The constructor
    /// passes this type to GetColumns.
    /// </summary>
    public class TopSuppliersDebitData
    {
        [DisplayNameLocalized(32232)] // "Code"
        [ColumnWidth(80)]
        [ColumnCustomSort( ColumnCustomSort.ColumnCustomSortMode.Numeric )]
        public string KeyId { get; set; }

        [DisplayNameLocalized(35168)]
        [ColumnWidth(150)]
        [EntityLinkCellTemplate( typeof( Entity ), "KeyId" )]
        [EntityType( typeof( Entity ), "EntityKeyId", true )]
        public string Supplier { get; set; }

        [DisplayNameLocalized(35172)] // "Total"
        [AmountCellTemplate]
        [ColumnWidth(80)]
        public decimal Total { get; set; }
    }

    #endregion
}
