using System;
using System.Collections;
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
    /// <summary>
    /// One chart point: a product group's description and its signed sales total.
    /// </summary>
    public class TotalSalesByFamilyData
    {
        public string Family { get; set; }

        public decimal Total { get; set; }

        [EntityType(typeof(RalnoRa.Entities.Entity), "EntityKeyId", true)]
        public string Customer { get; set; }

        [EntityType(typeof(RalnoRa.Entities.UserBE), "SalesmanId", true)]
        public string Salesman { get; set; }
    }

    [ClassTranslation(32933)]
    [ReportDataType(typeof(TotalSalesByFamilyData))]
    public class TotalSalesByFamilyChartReport : ChartReport, IDrillDownChart
    {
        private string _chartName = Language.Translate(32933);
        private string _description = "TotalSalesByFamily";
        /// <summary>
        /// Diagram type, series type and legend flag are never assigned, so the getters return the
        /// type defaults.
        /// </summary>
        private DiagramType _diagramType;
        private SeriesType _seriesType;

        private bool _showLegend;
        private string _argumentDataMember = "Family";
        private string _valueDataMember = "Total";
        private string _displayName = Language.Translate(31604);
        private MyNumericFormat _myNumericFormat = MyNumericFormat.Currency;
        private bool _showSeriesLabel = true;
        private MyPointView _myPointView = MyPointView.ArgumentAndValues;

        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<int> _maxFamilyCount;

        private List<ChartSeries> _values = new List<ChartSeries>();

        public TotalSalesByFamilyChartReport()
        {
            _initialDate = new ReportParameter<Date>
            { 
                Name = "InitialDate",
                Description = Language.Translate(32989), //"Data inicial de análise de movimentos",
                Caption = Language.Translate(32970), // "Data inicial",
                Value = (Date)DateTime.MinValue.Date,
                ParamHolder = "@p_initialDate",
                Dynamic = false,
                ShowOnWidget = true
            };

            _finalDate = new ReportParameter<Date>
            { 
                Name = "FinalDate",
                Description = Language.Translate(32990), // "Data final de análise de movimentos",
                Caption = Language.Translate(32971), // "Data final",
                Value = (Date)DateTime.Now.Date,
                ParamHolder ="@p_finalDate",
                Dynamic = false,
                ShowOnWidget = true
            };

            // This parameter has no ParamHolder. It is never bound into the SQL and is only read
            // in GetValuesFromDataTable.
            _maxFamilyCount = new ReportParameter<int>
            { 
                Name = "MaxFamilyCount",
                Description = Language.Translate(43432), // "Número de Grupos a Visualizar",
                Caption = Language.Translate(43432), // "Número de Grupos a Visualizar",
                Value = 10,
                ShowOnWidget = true
            };

            // The two date parameters supply @p_initialDate and @p_finalDate, which the
            // WhereClause below uses.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            { 
                Parameters = new List<ReportParameter>(2) 
                { 
                    _initialDate,
                    _finalDate
                }
            });

            
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(41239))
            { 
                Parameters = new List<ReportParameter>(1) 
                { 
                    _maxFamilyCount,
                }
            });
        }

        /// <summary>
        /// Gets the chart name
        /// </summary>
        public override string ChartName
        {
            get { return _chartName; }
        }

        /// <summary>
        /// Gets the description (eg: used for the config file)
        /// </summary>
        public override string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Gets the diagram type (bar, line, etc..)
        /// </summary>
        public override DiagramType DiagramType
        {
            get { return _diagramType; }
        }

        /// <summary>
        /// Gets the series type
        /// </summary>
        public override SeriesType SeriesType
        {
            get { return _seriesType; }
        }

        /// <summary>
        /// Gets the argument column name (eg x axis)
        /// </summary>
        public override string ArgumentDataMember
        {
            get { return _argumentDataMember; }
        }

        /// <summary>
        /// Gets the value column name (eg y axis)
        /// </summary>
        public override string ValueDataMember
        {
            get { return _valueDataMember; }
        }

        /// <summary>
        /// Gets the series display name (used on the chart legend)
        /// </summary>
        public override string DisplayName
        {
            get { return _displayName; }
        }

        /// <summary>
        /// Gets a value indicating if the chart should show the legend
        /// </summary>
        public override bool ShowLegend
        {
            get { return _showLegend; }
        }

        /// <summary>
        /// Gets the argument number format used on chart labels
        /// </summary>
        public override MyNumericFormat MyNumericFormat
        {
            get { return _myNumericFormat; }
        }

        /// <summary>
        /// Gets a value indicating if the chart should show the series label
        /// </summary>
        public override bool ShowSeriesLabel
        {
            get { return _showSeriesLabel; }
        }

        /// <summary>
        /// Gets the chart point view
        /// </summary>
        public override MyPointView MyPointView
        {
            get { return _myPointView; }
        }

        /// <summary>
        /// Gets the name of this feature, this is used to create the state file for persistance reasons
        /// </summary>
        public override string Name
        {
            get { return _chartName; }
        }

        /// <summary>
        /// Gets the data that has been read from the database
        /// The value type it's defined by the override of ValuesType
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Gets the data type model that represents the datatable obtained from the database
        /// </summary>
        public override Type ValuesType
        {
            get { return typeof(TotalSalesByFamilyData); }
        }


        /// <summary>
        /// Map query/datatable columns to widget columns
        /// </summary>
        public override ObservableCollection<Column> Columns => null;

        /// <summary>
        /// Refreshes the data
        /// </summary>
        public override void Refresh()
        {
            var data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            if (data != null)
                _values = GetValuesFromDataTable(data) as List<ChartSeries>;

            if(this.ReportRefreshed != null)
                this.ReportRefreshed(this, new EventArgs());
        }

        /// <summary>
        /// Reads the total sales grouped by family
        /// </summary>
        /// <returns></returns>
        public override ReportQuery GetQuery()
        {
            // The left join keeps lines without a group; those lines are totalled under a null
            // Description. Grouping is by ItemGroupId, and the rows are ordered by total
            // descending. GetValuesFromDataTable relies on that order to keep the largest groups
            // and merge the rest. Column 0 is the description and column 1 is the total, and both
            // are read by index.
            return new ReportQuery()
            {
                Sql = @"select
                            itemsgroups.Description,
                            sum(case
                                when xconfigdocumentstypes.CashierFlow = 1 then round(documentsbodys.TotalNetAmount, 2)
                                when xconfigdocumentstypes.CashierFlow = 2 then -round(documentsbodys.TotalNetAmount, 2)
                                else 0
                                end) as TotalByFamily
                        from
                            documentsbodys
                    			inner join 
                    		xconfigdocumentstypes on xconfigdocumentstypes.Id = documentsbodys.DocumentTypeId
                                left join
                            itemsgroups on itemsgroups.Id = documentsbodys.ItemGroupId
                        " + ReportQuery.WHERE_CLAUSE + @"
                    	group by documentsbodys.ItemGroupId 
                    	order by TotalByFamily desc;",

                WhereClause = " where xconfigdocumentstypes.DocumentType = 0 and xconfigdocumentstypes.CashierFlow <> 0 and Date(documentsbodys.closedate) between @p_initialDate and @p_finalDate",

                DataTableName = "TotalSalesByFamilyReportChart"
            };
        }

        /// <summary>
        /// Parses the query data and builds a List<TotalSalesByFamilyData> of data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<ChartSeries> chartSeries = new List<ChartSeries>();
            decimal othersQuantity = 0;
            bool hasOthers = false;

            try
            {
                // One slot is kept for "others". MaxFamilyCount 10 gives maxCount 9: the first 9
                // rows are shown individually and any further rows become one "others" point, 10
                // points at most. Any value of 3 or less gives 2.
                int maxCount = _maxFamilyCount.Value - 1;
                if (maxCount <= 1)
                    maxCount = 2; // minimo 2 families [1 serie, 1 others]
                ChartSeries serie = new ChartSeries();
                serie.DisplayName = DisplayName; 
                serie.ArgumentDataMember = ArgumentDataMember; // Family
                serie.ValueDataMember = ValueDataMember;       // Total

                for (int i = 0; i < data.Rows.Count; i++)
                {
                    var row = data.Rows[i];
                    var familyData = new TotalSalesByFamilyData();

                    if (i < maxCount)
                    {
                        // Rows within the top maxCount whose total is zero or negative are left
                        // out of the chart entirely. They are not added to "others".
                        if ((decimal)row[1] > 0)
                        {
                            if (!row.IsNull(0))
                                familyData.Family = (string)row[0];

                            if (!row.IsNull(1))
                                familyData.Total = (decimal)row[1];

                            serie.Values.Add(familyData);
                        }
                    }
                    else
                    {
                        // Every row past maxCount is summed into "others", whatever its sign, so
                        // "others" can come out zero or negative.
                        hasOthers = true;
                        if (!row.IsNull(1))
                            othersQuantity += (decimal)row[1];
                    }
                }

                // "Others" is only added when at least one row fell past maxCount. It always comes
                // last.
                if (hasOthers)
                {
                    var othersData = new TotalSalesByFamilyData();
                    othersData.Family = Language.Translate(14192); // Outros
                    othersData.Total = othersQuantity;
                    serie.Values.Add(othersData);
                }

                chartSeries.Add(serie);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            return chartSeries;
        }

        public override List<ChartSeries> Series
        {
            get { return _values; }
        }

        public override void SetValues(IList values)
        {
            _values = (List<ChartSeries>)values;
        }

        /// <summary>
        /// This chart offers no child chart; selecting a point always yields null.
        /// </summary>
        public ChartReport GetChildChart(ChartSeries selectedSeries, object value)
        {
            return null;
        }

        /// <summary>
        /// Gets the report guid that identifies this report
        /// </summary>
        public override string ReportGuid
        {
            get { return "34253FA5-E091-46B2-AAE4-1980E44E3FF1"; }
        }
    }
}
