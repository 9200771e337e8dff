/*
 * Lists customers whose signed document total within a date range reaches a minimum amount.
 * SetupParams creates three parameters: an initial date, a final date and a limit. It groups them
 * for the parameter UI. GetQuery splices their placeholders into the SQL. Refresh first writes
 * each parameter's text value, then passes the groups along with the query to ReportDataProvider,
 * and maps the result to CustomerTotalSummaryData rows. The display columns are built once from
 * that row type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ReportDataType(typeof(CustomerTotalSummaryData))]
    [ClassTranslation(31213)]
    public class CustomerTotalSummaryReport : ReportBase
    {
        private ObservableCollection<RalnoRa.Framework.Column> _columns;

        #region Report Parameters

        private ReportParameter<RalnoRa.Framework.Date> _initialDate;
        private ReportParameter<RalnoRa.Framework.Date> _finalDate;
        private ReportParameter<decimal> _limit;

        #endregion

        private List<CustomerTotalSummaryData> _values = new List<CustomerTotalSummaryData>();

        #region Constructors
        public CustomerTotalSummaryReport()
        {
            SetupParams();
            _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(CustomerTotalSummaryData));
        }
        #endregion

        #region Methods

        /// <summary>
        /// The defaults cover the whole current calendar year, from 1 January to 31 December, with
        /// a limit of 10000. Dynamic is false for all three. Each ParamHolder is the token that
        /// GetQuery places in the SQL.
        /// </summary>
        private void SetupParams()
        {
            _initialDate = new ReportParameter<RalnoRa.Framework.Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                ParamHolder = "@initialDate",
                Value = new RalnoRa.Framework.Date(RalnoRa.Framework.Date.Today.Year, 1, 1),
                Dynamic = false
            };

            _finalDate = new ReportParameter<RalnoRa.Framework.Date>()
            {
                Name = "EndDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                ParamHolder = "@finalDate",
                Value = new RalnoRa.Framework.Date(RalnoRa.Framework.Date.Today.Year, 12, 31),
                Dynamic = false
            };

            _limit = new ReportParameter<decimal>()
            {
                Name = "Limit",
                Description = Language.Translate(33062),
                Caption = Language.Translate(33062),
                ParamHolder = "@limit",
                Value = 10000,
                Dynamic = false
            };

            // The two dates share one group, and the limit sits in its own group with the border
            // hidden.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter> { _initialDate, _finalDate }
            });

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33062))
            {
                ShowGroupBoxBorder = false,
                Parameters = new List<ReportParameter> { _limit }
            });
        }
        
        public override string Name
        {
            get { return Language.Translate(31213); }
        }

        public override IList Values
        {
            get { return _values; }
        }

        /// <summary>
        /// ParamValue must be set before the query runs, because the parameter groups carry these
        /// strings to the provider. Dates are sent as yyyy-MM-dd.
        /// </summary>
        public override void Refresh()
        {
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            // decimal.ToString uses the current culture. The comma is swapped for a dot so that,
            // for example, 12500,5 is sent as 12500.5.
            _limit.ParamValue = _limit.Value.ToString().Replace(",",".");

            DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            // A null table keeps the previous list, and ReportRefreshed is still raised.
            if (dataTable != null)
            {
                _values = (List<CustomerTotalSummaryData>)GetValuesFromDataTable(dataTable);
            }

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Type ValuesType
        {
            get { return typeof(CustomerTotalSummaryData); }
        }

        /// <summary>
        /// The inner view sums each customer's header Total signed by CashierFlow (1 adds, 2
        /// subtracts, others 0). It covers CreationDate days from the initial to the final date
        /// inclusive, and skips EntityKeyId 0 or below. The outer WhereClause keeps customers at or
        /// above the limit. For example, invoices of 8000 and 5000 with a credit of 2000 give
        /// 11000, which is listed at limit 10000.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            ReportQuery customerSalesReportQuery = new ReportQuery();
            customerSalesReportQuery.Sql = @"Select  
	EntityKeyId, 
	EntityDescription, 
	EntityVat, 
	Total FROM ( 
	SELECT 
		EntityKeyId, 
		EntityDescription, 
		EntityVat, 
		SUM(CASE  
			WHEN Doctype.CashierFlow = 1 THEN( ROUND( Total, 2 ) ) 
			WHEN Doctype.CashierFlow = 2 THEN( ( -1 )*( ROUND( Total, 2 ) ) )  
			ELSE 0.00  
		END ) AS Total 
	FROM 
		DocumentsHeaders 
	LEFT JOIN " + @" XConfigDocumentsTypes AS DocType 
		   ON DocType.Id = DocumentTypeId 
	WHERE DATE (CreationDate) >= DATE(" + _initialDate.ParamHolder + @") 
         AND 
         DATE (CreationDate) <= DATE(" + _finalDate.ParamHolder + @") 
		  AND 
         EntityKeyId > 0 " +
                @" GROUP BY EntityKeyId ) AS View1 " + ReportQuery.WHERE_CLAUSE + @";";

            customerSalesReportQuery.WhereClause = " WHERE (View1.Total >= " + _limit.ParamHolder + ")";
            customerSalesReportQuery.DataTableName = "CustomerTotalSummaryReport";

            return customerSalesReportQuery;
        }

        public override ObservableCollection<RalnoRa.Framework.Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Columns are mapped by position and converted to the property types; any exception is swallowed and the
        /// rows read so far are returned.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            List<CustomerTotalSummaryData> result = new List<CustomerTotalSummaryData>(dataTable.Rows.Count);

            try
            {
                for (int pos = 0; pos < dataTable.Rows.Count; pos++)
                {
                    DataRow dataRow = dataTable.Rows[pos];
                    CustomerTotalSummaryData prod = new CustomerTotalSummaryData();

                    // Convert with InvariantCulture accepts whatever numeric or string type the
                    // provider returns, so this mapping does not depend on exact column types.
                    if (!dataRow.IsNull(0)) prod.EntityKeyId = Convert.ToString(dataRow[0], CultureInfo.InvariantCulture);
                    if (!dataRow.IsNull(1)) prod.EntityDescription = Convert.ToString(dataRow[1], CultureInfo.InvariantCulture);
                    if (!dataRow.IsNull(2)) prod.EntityVat = Convert.ToString(dataRow[2], CultureInfo.InvariantCulture);
                    if (!dataRow.IsNull(3)) prod.Total = Convert.ToDecimal(dataRow[3], CultureInfo.InvariantCulture);

                    result.Add(prod);
                }
            }
            catch (Exception)
            {

            }
            return result;
        }

        /// <summary>
        /// The argument must be a List&lt;CustomerTotalSummaryData&gt;, or the cast throws.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<CustomerTotalSummaryData>)values;
        }

        #endregion

        public override string ReportGuid
        {
            get { return "DC37DE9E-925A-4A77-8557-B3C2020676A4"; }
        }
    }

    
    /// <summary>
    /// One row per customer. Its four properties line up with the four columns of the outer SELECT,
    /// which are read by position.
    /// </summary>
    [ClassTranslation(308)]
    public class CustomerTotalSummaryData
    {
        #region Properties
        [EntityType(typeof(Entity), nameof(EntityKeyId), true)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.SortBySelectedField)]
        [DisplayNameLocalized(35163)]
        public string EntityKeyId { get; set; }

        [DisplayNameLocalized(35164)]
        public string EntityDescription { get; set; }

        [DisplayNameLocalized(35165)]
        public string EntityVat { get; set; }

        [DisplayNameLocalized(35166)]
        public decimal Total { get; set; }
        #endregion
    }
}
