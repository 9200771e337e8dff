/*
 * Charts the summed quantity of each item across document lines for one customer. The constructor
 * registers a hidden customer parameter. Refresh uses that parameter to decide whether to query,
 * GetQuery turns its key into a SQL filter, and the table from ExecuteQuery goes to
 * GetValuesFromDataTable, which fills both the bound value list and the single chart series.
 * _values and _series are replaced on each refresh that returns a table, so Values and Series then
 * reflect the latest rows read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework.Charts;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.ChartReports
{
    [ClassTranslation( 35338 )]
    [ReportDataType(typeof(ItemSoldQuantitiesData))]
    public class ItemSoldQuantitiesChartReport : ChartReport
    {
        /// <summary>
        /// The customer whose lines are summed. It is hidden from the user, and Refresh skips the
        /// query until its Value carries a non-empty KeyId.
        /// </summary>
        private ReportParameter<Entity> _customerParam;

        private List<ItemSoldQuantitiesData> _values = new List<ItemSoldQuantitiesData>();
        private List<ChartSeries> _series = new List<ChartSeries>();

        public ItemSoldQuantitiesChartReport()
        {
            var grpAdvanced = new ReportParameterGroup(Language.Translate(42634)); // Advanced settings
            // Starts with a blank Entity rather than null, so the checks in Refresh and GetQuery
            // reach the KeyId test instead of stopping at a null Value.
            _customerParam = new ReportParameter<Entity> { Value = new Entity() };
            _customerParam.IsVisible = false;

            grpAdvanced.Parameters = new List<ReportParameter>();
            grpAdvanced.Parameters.Add(_customerParam);

            ParameterGroups.Add(grpAdvanced);
        }

        #region ChartReport members

        public override string ChartName { get { return Language.Translate(32927); } } // "Products sold quantities"

        public override string Description { get { return Language.Translate(32928); } } // "Top 10 sold products"

        public override DiagramType DiagramType { get { return DiagramType.Bar; } }

        public override SeriesType SeriesType { get { return SeriesType.Bar; } }

        public override string ArgumentDataMember { get { return "ItemKeyId"; } }

        public override string ValueDataMember { get { return "Quantity"; } }

        public override string DisplayName { get { return ChartName; } }

        public override List<ChartSeries> Series
        {
            get { return _series; }
        }

        public override MyNumericFormat MyNumericFormat { get { return MyNumericFormat.Thousands; } }

        public override bool ShowSeriesLabel { get { return true; } }

        public override MyPointView MyPointView { get { return MyPointView.ArgumentAndValues; } }

        #endregion

        #region Report members

        public override string Name
        {
            get
            {
                return ChartName;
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
                return typeof(ItemSoldQuantitiesData);
            }
        }

        public override ObservableCollection<RalnoRa.Framework.Column> Columns
        {
            get
            {
                return ValuesType.GetColumns();
            }
        }

        #endregion

        #region Public methods

        public override void Refresh()
        {
            // With no customer key the method returns before querying and without raising
            // ReportRefreshed, leaving the previous values and series in place.
            if (_customerParam == null || _customerParam.Value == null || string.IsNullOrEmpty(_customerParam.Value.KeyId))
            {
                return;
            }

            DataTable data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), this.ParameterGroups);

            // A null table keeps the old _values, yet ReportRefreshed is still raised below.
            if (data != null)
            {
                _values = (List<ItemSoldQuantitiesData>)GetValuesFromDataTable(data);
            }

            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, System.EventArgs.Empty);
            }
        }

        public override ReportQuery GetQuery()
        {
            string customerWhereClause = " ";
            // With no customer the filter stays a single space, and lines from every customer are
            // summed together.
            if (_customerParam != null && _customerParam.Value != null && !string.IsNullOrEmpty(_customerParam.Value.KeyId))
            {
                // Each backslash and each single quote is doubled so the key stays inside one SQL
                // string literal; for example a\b'c becomes a\\b''c.
                customerWhereClause = " and documentsbodys.EntityKeyId='" + _customerParam.Value.KeyId.Replace("\\", "\\\\").Replace("'", "''") + "' ";
            }

            // The Sql carries the ReportQuery.WHERE_CLAUSE marker where the filter belongs, and
            // the filter text goes in WhereClause. Lines with zero quantity are excluded, and one
            // row comes back per item key with its summed quantity.
            ReportQuery query = new ReportQuery
            {
                Sql = "select documentsbodys.ItemKeyId, sum(documentsbodys.Quantity) from documentsbodys " +
                ReportQuery.WHERE_CLAUSE +
                " group by documentsbodys.ItemKeyId;",
                WhereClause = "where documentsbodys.Quantity <> 0 " + customerWhereClause,
                DataTableName = "ItemSoldQuantitiesData"
            };

            return query;
        }

        public override System.Collections.IList GetValuesFromDataTable(DataTable data)
        {
            List<ItemSoldQuantitiesData> list = new List<ItemSoldQuantitiesData>();

            // A fresh list on every call, so Series never mixes points from an earlier table.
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

                    ItemSoldQuantitiesData itemSoldQuantitiesData = new ItemSoldQuantitiesData();

                    // Column 0 is the item key and column 1 the summed quantity, in the order of
                    // the select; a null cell leaves the property at its default.
                    if (!row.IsNull(0))
                    {
                        itemSoldQuantitiesData.ItemKeyId = (string)row[0];
                    }

                    if (!row.IsNull(1))
                    {
                        // The cast needs the provider to return the sum as a boxed decimal; any
                        // other type throws InvalidCastException, which is logged and rethrown
                        // below.
                        itemSoldQuantitiesData.Quantity = (decimal)row[1];
                    }


                    // The same object goes into the series and the returned list, so both share
                    // every point.
                    chartSeries.Values.Add(itemSoldQuantitiesData);

                    list.Add(itemSoldQuantitiesData);
                }

                this._series.Add(chartSeries);
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

            return list;
        }

        public override void SetValues(System.Collections.IList values)
        {
            // Only a List<ItemSoldQuantitiesData> is accepted; any other IList throws
            // InvalidCastException.
            _values = (List<ItemSoldQuantitiesData>)values;
        }

        #endregion

        public override string ReportGuid
        {
            get { return "A6BB57F4-4517-4EC6-993E-7D066D860DFE"; }
        }
    }
}
