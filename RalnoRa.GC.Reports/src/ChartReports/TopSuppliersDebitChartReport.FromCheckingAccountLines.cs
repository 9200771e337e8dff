/*
 * Builds a ranked bar chart of net due amounts per customer key from checking-account lines, with
 * a configurable number of rows. The constructor fixes the column layout and registers the single
 * "Limit" parameter. Refresh sends GetQuery's SQL and ParameterGroups to ReportDataProvider, then
 * turns the returned table into rows through GetValuesFromDataTable. That method also rebuilds the
 * one chart series, so Values and Series only match after a Refresh; SetValues replaces Values
 * alone. Each aggregated row becomes one TopSuppliersDebitData with key, name and total.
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
	[ClassTranslation(32929)]
	[ReportDataType(typeof(TopSuppliersDebitData))]
	public class TopSuppliersDebitChartReport : ChartReport
	{
		/// <summary>
		/// Built once in the constructor from the public shape of TopSuppliersDebitData and
		/// returned unchanged by Columns.
		/// </summary>
		private ObservableCollection<Column> _columns;
		/// <summary>
		/// Holds the row limit; GetQuery reads its Value each time it builds the SQL, so a changed
		/// limit takes effect on the next Refresh.
		/// </summary>
		private ReportParameter<int> _param;
		private string _chartName = Language.Translate(32929);
		private string _description = "TopSuppliersDebit";
		private DiagramType _diagramType = DiagramType.XYDiagram;
		private SeriesType _seriesType = SeriesType.Bar;
		private string _argumentDataMember = "Supplier";
		private string _valueDataMember = "Total";
		private string _displayName = Language.Translate(32929);
		private bool _showLegend = true;
		private MyNumericFormat _myNumericFormat = MyNumericFormat.Number;
		private bool _showSeriesLabel = true;
		private MyPointView _myPointView = MyPointView.Values;
		/// <summary>
		/// Starts empty so Values returns a list, not null, before the first Refresh.
		/// </summary>
		private List<TopSuppliersDebitData> _values = new List<TopSuppliersDebitData>();
		private List<ChartSeries> _series = new List<ChartSeries>();

		public TopSuppliersDebitChartReport()
		{
			AutoGenerate = true;
			_columns = typeof(TopSuppliersDebitData).GetColumns();
			// Runs once per instance, so ParameterGroups gains exactly one group holding _param.
			GenerateParameters();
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
		public override string Name { get { return Language.Translate(32929); } }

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

		public override ObservableCollection<Column> Columns
		{
			get
			{
				return _columns;
			}
		}

			public override void Refresh()
			{
				DataTable data;

				data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

				// When the provider returns null the previous rows are kept, but ReportRefreshed
				// below is still raised. Exceptions from GetValuesFromDataTable are not caught
				// here, so they leave Refresh before the event fires.
				if( data != null )
					_values = GetValuesFromDataTable(data).Cast<TopSuppliersDebitData>().ToList();
				
				if( ReportRefreshed != null )
					ReportRefreshed(this, EventArgs.Empty);
			}

		public override ReportQuery GetQuery()
		{
            // Filter text for the WHERE_CLAUSE placeholder. It keeps only positive due values,
            // customer keys other than '0', and types C and D of the listed document kinds. The
            // is-not-null test drops lines whose left-joined document header was not found.
            string sqlComplement = "where documentsheaders.duevalue > 0 \r\n                                and checkingaccountcustomers.CustomerKeyId <> '0'\r\n                                and documentsheaders.id is not null\r\n                                and (checkingaccountcustomers.Type = 'C' or checkingaccountcustomers.Type = 'D')\r\n                                and (xconfigdocumentstypes.DocumentType = 1 or xconfigdocumentstypes.InvoiceType='PF' or (xconfigdocumentstypes.DefaultEntityType = 1  and xconfigdocumentstypes.DocumentType = 2 and xconfigdocumentstypes.InvoiceType='CC'))";

			// Type C lines add the rounded due value and type D lines subtract it, so each Total
			// is C minus D per CustomerKeyId. A limit of 0 becomes 10 and any other value is used
			// as given, e.g. 25 gives "limit 25".
			return new ReportQuery
			{

				Sql = $@"select
                            checkingaccountcustomers.CustomerKeyId,
			                checkingaccountcustomers.CustomerName, 
							sum(case
								when checkingaccountcustomers.Type = 'C' then round(documentsheaders.duevalue, 2)
								when checkingaccountcustomers.Type = 'D' then -round(documentsheaders.duevalue, 2)
								else 0
								end) as Total 
		                from 
			                checkingaccountcustomers
							inner join
						xconfigdocumentstypes on xconfigdocumentstypes.id = checkingaccountcustomers.documenttypeid 
								left join
							documentsheaders on documentsheaders.number = checkingaccountcustomers.docnumber 
											and documentsheaders.documenttypeid = checkingaccountcustomers.documenttypeid 
											and documentsheaders.serieid = checkingaccountcustomers.serieid
                                            and checkingaccountcustomers.Description = xconfigdocumentstypes.Description
                        {ReportQuery.WHERE_CLAUSE}
						group by checkingaccountcustomers.CustomerKeyId
						order by Total desc limit {((_param.Value == 0) ? 10 : _param.Value)}; ",

					WhereClause = sqlComplement,
					DataTableName = "TopSuppliersDebitReportChart"
				};
		}

		public override System.Collections.IList GetValuesFromDataTable(DataTable data)
		{
			List<TopSuppliersDebitData> values = new List<TopSuppliersDebitData>();
            // Replaced before the try, so if conversion fails Series is left as an empty list
            // rather than the previous series.
            _series = new List<ChartSeries>();

            try
			{
				var serie = new ChartSeries
				{
					DisplayName = DisplayName,
					ArgumentDataMember = ArgumentDataMember,
					ValueDataMember = ValueDataMember
				};

				for( int i = 0; i < data.Rows.Count; i++ )
				{
					var row = data.Rows[i];
					TopSuppliersDebitData value = new TopSuppliersDebitData();
					// Reads by position: 0 is CustomerKeyId, 1 is CustomerName and 2 is Total,
					// matching the select list. A null cell leaves the default (null text, zero
					// total). A cell of another type makes the cast throw, and the error is logged
					// and rethrown below.
					if( !row.IsNull(0) )
						value.KeyId = (string)row[0];

					if( !row.IsNull(1) )
						value.Supplier = (string)row[1];

					if( !row.IsNull(2) )
						value.Total = (decimal)row[2];

					// The query sorts by Total descending and each row is put at the front, so the
					// series ends up ascending while the returned list stays descending. For
					// example, rows A 500, B 300, C 100 give values A,B,C and series C,B,A.
					serie.Values.Insert(0, value);
					values.Add(value);
				}
				_series.Add(serie);
			}
			catch( Exception ex )
			{
				Log.Write(ex);
				throw ex;
			}
			return values;
		}

		public override string ReportGuid => "CF5CD532-D3A2-4CF6-B5F3-6D191F2FE938";

		void GenerateParameters()
		{
			// The default of 10 matches the fallback GetQuery uses for a zero limit.
			_param = new ReportParameter<int>()
			{
				Caption = Language.Translate(43412),
				Name = "Limit",
				AllowConfig = true,
				ShowOnWidget = true,
				Value = 10
			};

			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(4318))
			{
				Parameters = new List<ReportParameter>(1) { _param }
			});
		}

		public override List<ChartSeries> Series => _series;
		public override void SetValues(System.Collections.IList values)
		{
			// Replaces only the rows; Series still holds whatever the last GetValuesFromDataTable
			// built. Cast throws if an item is not a TopSuppliersDebitData.
			_values = values.Cast<TopSuppliersDebitData>().ToList();
		}
	}
}
