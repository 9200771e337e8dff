/*
 * Charts the customers with the largest open balance from checking-account movements, as a rotated
 * stacked bar chart. The constructor builds the grid columns from TopCustomersDebitData and a
 * parameter group holding a row limit and an entity-type choice. Refresh runs GetQuery through
 * ReportDataProvider with those groups, then GetValuesFromDataTable turns the table into the list
 * bound as Values and the one series bound as Series. The entity type reaches the SQL through its
 * @p_entityType holder, while the limit is formatted into the query text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.ChartReports
{
    [ClassTranslation( 35327 )]
    [ReportDataType( typeof( TopCustomersDebitData ) )]
    public class TopCustomersDebitChartReport : ChartReport
    {
        /// <summary>
        /// Built once in the constructor from the attributes on TopCustomersDebitData and returned
        /// by Columns unchanged.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Row limit for the query; GetQuery replaces a value of 0 with 10.
        /// </summary>
        private ReportParameter<int> _param;
        private ReportParameterList<int> _entityTypes;

        private string _chartName = Language.Translate( 35327 ); // "Top customers debts"
        private string _description = "TopCustomersDebit";
        private DiagramType _diagramType = DiagramType.XYBar;
        private SeriesType _seriesType = SeriesType.StackedBar;
        private string _argumentDataMember = "Customer";
        private string _valueDataMember = "Total";
        private string _displayName = Language.Translate( 35327 ); // "Top customers debts"
        private bool _showLegend = true;

        private MyNumericFormat _myNumericFormat = MyNumericFormat.Real;
        private bool _showSeriesLabel = true;
        private MyPointView _myPointView = MyPointView.Values;

        private List<TopCustomersDebitData> _values = new List<TopCustomersDebitData>();
        private List<ChartSeries> _series = new List<ChartSeries>();

        public TopCustomersDebitChartReport()
        {
            AutoGenerate = true;
            _columns = ( typeof( TopCustomersDebitData ) ).GetColumns();
            // The parameters must exist before GetQuery runs, because GetQuery reads _param.Value
            // without a null check.
            GenerateParameters();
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

        public override bool Rotated { get { return true; } }

        public override MyNumericFormat MyNumericFormat { get { return _myNumericFormat; } }

        public override bool ShowSeriesLabel { get { return _showSeriesLabel; } }

        public override MyPointView MyPointView { get { return _myPointView; } }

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
                return typeof( TopCustomersDebitData );
            }
        }

        public override ObservableCollection<Column> Columns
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
            // The query is rebuilt on every call, so a changed Limit takes effect on the next
            // refresh. A null table keeps the previous _values, but ReportRefreshed is still
            // raised.
            DataTable data = ReportDataProvider.GetInstance().ExecuteQuery( GetQuery(), this.ParameterGroups );

            if( data != null )
            {
                _values = ( List<TopCustomersDebitData> ) GetValuesFromDataTable( data );
            }

            if( ReportRefreshed != null )
            {
                ReportRefreshed( this, EventArgs.Empty );
            }
        }

        /// <summary>
        /// The filter keeps only headers with a positive due value that the left join actually
        /// matched (id not null). It also keeps only active entities of the chosen entity type,
        /// customer keys other than '0', movement types C or D, and the listed document-type
        /// combinations. The extra join condition on Description ties each movement to its document
        /// type's description.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // For each customer, type C movements subtract and type D movements add the header's
            // due value rounded to two places; for example, D 100.00 and C 30.00 give a Total of
            // 70.00. Rows are sorted by Total descending and cut to the limit, and a limit of 0
            // becomes 10.
            ReportQuery query = new ReportQuery
            {
                Sql = string.Format( @"select
                            checkingaccountcustomers.CustomerKeyId,
			                Entities.Name as CustomerName, 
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
						order by Total desc limit {0};", _param.Value == 0 ? 10 : _param.Value ),
                WhereClause = @"where documentsheaders.duevalue > 0 
                                and checkingaccountcustomers.CustomerKeyId <> '0'
                                and documentsheaders.id is not null
                                and Entities.inactive = 0
                                and EntitiesTypes.EntityTypeId = @p_entityType
                                and (checkingaccountcustomers.Type = 'C' or checkingaccountcustomers.Type = 'D')
                                and (xconfigdocumentstypes.DocumentType = 0 or xconfigdocumentstypes.InvoiceType='RE' or (xconfigdocumentstypes.DefaultEntityType = 0  and xconfigdocumentstypes.DocumentType = 2 and xconfigdocumentstypes.InvoiceType='CC'))",
                DataTableName = "TopCustomersDebitReportChart"
            };

            return query;
        }

        public override System.Collections.IList GetValuesFromDataTable( DataTable data )
        {
            List<TopCustomersDebitData> list = new List<TopCustomersDebitData>();

            // Replaced on every call so the series reflects only this table.
            _series = new List<ChartSeries>();

            try
            {
                ChartSeries chartSeries = new ChartSeries();
                chartSeries.DisplayName = this.DisplayName;
                chartSeries.ArgumentDataMember = this.ArgumentDataMember;
                chartSeries.ValueDataMember = this.ValueDataMember;

                for( int i = 0; i < data.Rows.Count; i++ )
                {
                    DataRow row = data.Rows[ i ];

                    TopCustomersDebitData TopCustomersDebit = new TopCustomersDebitData();

                    // Columns 0, 1 and 2 are the customer key, name and Total, in select order. A
                    // null cell keeps the property default. The Total cast throws
                    // InvalidCastException unless the provider returns a decimal, and the
                    // exception is logged and rethrown.
                    if( row.IsNull( 0 ) == false )
                    {
                        TopCustomersDebit.KeyId = ( string ) row[ 0 ];
                    }

                    if( row.IsNull( 1 ) == false )
                    {
                        TopCustomersDebit.Customer = ( string ) row[ 1 ];
                    }

                    if( row.IsNull( 2 ) == false )
                    {
                        TopCustomersDebit.Total = ( decimal ) row[ 2 ];
                    }

                    // Customers whose Total is exactly zero are dropped from both the series and
                    // the list. Inserting at index 0 reverses the rows, so the series runs from
                    // the smallest to the largest Total while the list keeps the query's
                    // descending order; rows 90, 50, 20 give a series of 20, 50, 90.
                    if( TopCustomersDebit.Total != decimal.Zero )
                    {
                        chartSeries.Values.Insert( 0, TopCustomersDebit );
                    }

                    if( TopCustomersDebit.Total != decimal.Zero )
                    {
                        list.Add( TopCustomersDebit );
                    }
                }

                this._series.Add( chartSeries );
            }
            catch( Exception ex )
            {
                Log.Write( ex );
                throw;
            }

            return list;
        }

        public override string ReportGuid
        {
            get { return "7D0B421A-00BE-48A4-9A0B-91AA4F1E8557"; }
        }

        /// <summary>
        /// Creates both parameters and registers them as one group, which Refresh later hands to
        /// ExecuteQuery so the placeholder can be filled.
        /// </summary>
        private void GenerateParameters()
        {
            _param = new ReportParameter<int>()
            {
                Caption = Language.Translate(43412), // Limit
                Name = "Limit",
                AllowConfig = true,
                ShowOnWidget = true,
                Value = 10
            };

            EntityTypesProvider entityTypesPrc = new EntityTypesProvider();
            // The entity type with Id 1 is left out of the choices, and each remaining type
            // becomes an Id and description pair.
            List<KeyValuePair<int, string>> values = entityTypesPrc.GetAll().Where( x => x.Id != 1 ).Select( x => new KeyValuePair<int, string>( x.Id, x.Description ) ).ToList();

            // ParamHolder names the placeholder in WhereClause that receives the selected Id;
            // Value 0 is the selection before the user picks one.
            _entityTypes = new ReportParameterList<int>()
            {
                Name = "EntityType",
                Caption = Language.Translate( 33023 ), // Entity type
                ValueList = values,
                ParamHolder = "@p_entityType",
                Value = 0,
                Dynamic = false,
                AllowConfig = true,
                ShowOnWidget = true
            };

            ParameterGroups.Add( new ReportParameterGroup( Language.Translate( 4318 ) ) // Default parameters
            {
                Parameters = new List<ReportParameter>( 1 ) { _param, _entityTypes }
            } );
        }

        public override List<ChartSeries> Series
        {
            get { return _series; }
        }

        public override void SetValues( System.Collections.IList values )
        {
            // Only a List<TopCustomersDebitData> is accepted; any other IList throws
            // InvalidCastException.
            _values = ( List<TopCustomersDebitData> ) values;
        }
    }

    #endregion

    #region Model classes

    /// <summary>
    /// The attributes on each property describe its grid column: header text, width, numeric
    /// sorting for KeyId, an entity link for Customer and amount display for Total. The constructor
    /// passes this type to GetColumns.
    /// </summary>
    public class TopCustomersDebitData
    {
        [DisplayNameLocalized( 35167 )] // Code
        [ColumnWidth( 75 )]
        [ColumnCustomSort( ColumnCustomSort.ColumnCustomSortMode.Numeric )]
        public string KeyId { get; set; }

        [DisplayNameLocalized( 35168 )] // "Customer"
        [ColumnWidth( 150 )]
        [EntityLinkCellTemplate( typeof( Entity ), "KeyId" )]
        [EntityType( typeof( Entity ), "EntityKeyId", true )]
        public string Customer { get; set; }

        [DisplayNameLocalized( 35172 )] // "Total"
        [AmountCellTemplate]
        [ColumnWidth( 75 )]
        public decimal Total { get; set; }
    }

    #endregion
}
