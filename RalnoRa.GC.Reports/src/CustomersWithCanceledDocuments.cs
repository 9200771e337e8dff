/*
 * Builds an aging report of customers whose ForbiddenDocuments flag is 1. GetQuery produces SQL
 * that sums each customer's checking-account movements into a not-yet-due bucket and four overdue
 * buckets, using days past expiration; credits ('C') are negated and debits ('D') are positive.
 * Refresh runs that query through the ReportDataProvider singleton with the report's
 * ParameterGroups. GetValuesFromDataTable turns each returned row into a
 * CustomersWithCanceledDocumentsData, and the list is stored in _values and exposed through
 * Values. SetValues can replace that list directly, while Columns is built once in the constructor
 * from the same row type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
    /// <summary>
    /// ReportDataType names the row type that GetValuesFromDataTable fills and ValuesType returns.
    /// The translation id 37818 is the same id that Name passes to Language.Translate.
    /// </summary>
    [ClassTranslation(37818)]
    [ReportDataType(typeof(CustomersWithCanceledDocumentsData))]
    public class CustomersWithCanceledDocuments : ReportBase
    {
        #region Attributes 
        /// <summary>
        /// Built once in the constructor and returned as-is by Columns; neither Refresh nor
        /// SetValues rebuilds it.
        /// </summary>
        private ObservableCollection<Column> _columns;
        /// <summary>
        /// Starts as an empty list, so Values returns an empty list rather than null before any
        /// Refresh or SetValues. Later it is replaced as a whole, never appended to.
        /// </summary>
        private List<CustomersWithCanceledDocumentsData> _values = new List<CustomersWithCanceledDocumentsData>();
        #endregion

        #region Constructor
        public CustomersWithCanceledDocuments()
        {
            // Columns come from the same row type that ReportDataType declares and ValuesType
            // returns, so the column set follows that type.
            this._columns = Extensions.GetColumns(typeof(CustomersWithCanceledDocumentsData));
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The SQL has three layers. View1 yields one row per customer and movement, and the LEFT
        /// JOINs keep customers without movements, whose columns all come out 0. View2 groups by
        /// customer and sums Period0 to Period4 and Total. The outer select adds Expired, the sum
        /// of Period1 to Period4 rounded to 2 places, and renames Period0 to Unexpired.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            ReportQuery query = new ReportQuery();
            // Today's date comes from the clock where this code runs, formatted yyyy-MM-dd and
            // inlined into each DATEDIFF(today, ExpirationDate), which gives days past expiration
            // (negative means not yet due). Below 0 goes to Period0, 0–30 to Period1, 31–60 to
            // Period2, 61–90 to Period3, and above 90 to Period4. For example, a 'D' due value of
            // 120.50 that expired 45 days ago adds 120.50 to Period2, and as 'C' it adds -120.50.
            // Buckets use dh.duevalue (0 when no document header matches), while Total sums
            // ca.Total, so Total can differ from Unexpired plus Expired.
            query.Sql = " " +
               @"SELECT 
                          EntityKeyId,
                          EntityDescription,
                          EntityVat,
                          EntitySalesMan,
                          EntitySalesManName,
                          ROUND((Period1 + Period2 + Period3 + Period4), 2) AS Expired,
                          Period0 AS Unexpired,
                          Period1,
                          Period2,
                          Period3,
                          Period4,
                          Total
                      FROM
                          (SELECT 
                              EntityKeyId,
	                		EntityDescription,
	                		View1.Vat AS EntityVat,
	                		View1.SalesMan AS EntitySalesMan,
                            View1.SalesManName AS EntitySalesManName,
	                		SUM(CASE
	                			WHEN
	                				Type = 'C'
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) < 0
	                			THEN
	                				ROUND((View1.Total * (- 1)), 2)
	                			WHEN
	                				Type = 'D'
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) < 0
	                			THEN
	                				ROUND(View1.Total, 2)
	                			ELSE 0.000000
	                		END) AS Period0,
	                		SUM(CASE
	                			WHEN
	                				Type = 'C'
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) >= 0
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) <= 30
	                			THEN
	                				ROUND((View1.Total * (- 1)), 2)
	                			WHEN
	                				Type = 'D'
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) >= 0
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) <= 30
	                			THEN
	                				ROUND(View1.Total, 2)
	                			ELSE 0.000000
	                		END) AS Period1,
	                		SUM(CASE
	                			WHEN
	                				Type = 'C'
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) > 30
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) <= 60
	                			THEN
	                				ROUND((View1.Total * (- 1)), 2)
	                			WHEN
	                				Type = 'D'
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) > 30
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) <= 60
	                			THEN
	                				ROUND(View1.Total, 2)
	                			ELSE 0.000000
	                		END) AS Period2,
	                		SUM(CASE
	                			WHEN
	                				Type = 'C'
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) > 60
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) <= 90
	                			THEN
	                				ROUND((View1.Total * (- 1)), 2)
	                			WHEN
	                				Type = 'D'
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) > 60
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) <= 90
	                			THEN
	                				ROUND(View1.Total, 2)
	                			ELSE 0.000000
	                		END) AS Period3,
	                		SUM(CASE
	                			WHEN
	                				Type = 'C'
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) > 90
	                			THEN
	                				ROUND((View1.Total * (- 1)), 2)
	                			WHEN
	                				Type = 'D'
	                					AND DATEDIFF(Date('" + DateTime.Now.ToString("yyyy-MM-dd") + @"'), ExpirationDate) > 90
	                			THEN
	                				ROUND(View1.Total, 2)
	                			ELSE 0.00
	                		END) AS Period4,
	                		SUM(CASE
	                			WHEN Type = 'C' THEN ROUND((View1.caTotal * (- 1)), 2)
	                			WHEN Type = 'D' THEN ROUND((View1.caTotal), 2)
	                			ELSE 0.00
	                		END
	                	) AS Total
                          FROM
                              (SELECT 
			                    cust.KeyId AS EntityKeyId,
                                cust.Name AS EntityDescription,
                                cust.Vat AS Vat,
			                    cust.SalesMan AS SalesMan,
                                users.Name AS SalesManName,
                                CASE
                                    WHEN dh.id IS NOT NULL THEN dh.duevalue
                                    ELSE 0.000000
                                END AS Total,
                                CASE WHEN ca.Total IS NULL THEN 0 ElSE ca.Total END AS caTotal,
                                CASE WHEN ca.ExpirationDate IS NULL THEN DATE(NOW()) ELSE ca.ExpirationDate END as ExpirationDate,
                                ca.Type
			                FROM Entities AS cust
                            LEFT JOIN checkingaccountcustomers AS ca ON cust.KeyId = ca.CustomerKeyId
                            LEFT JOIN users AS users ON cust.SalesMan = users.Id
			                LEFT JOIN xconfigdocumentstypes AS xdt ON xdt.id = ca.documenttypeid
			                LEFT JOIN documentsheaders AS dh ON ca.docnumber = dh.number
			                	AND ca.documenttypeid = dh.documenttypeid
			                	AND ca.serieid = dh.serieid
			                	AND ca.Description = xdt.Description
                              WHERE
			                    (cust.ForbiddenDocuments = 1)
			                ) AS View1
			                GROUP BY EntityKeyId
                      ) AS View2  ";
            query.DataTableName = "CustomersWithCanceledDocuments";

            return query;
        }

        /// <summary>
        /// Maps rows to objects by column name, so the names read here must match the aliases in
        /// GetQuery. A DBNull column leaves the property at its default. One object is produced per
        /// row, in table order. The concrete List returned is what the casts in Refresh rely on.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            List<CustomersWithCanceledDocumentsData> results = new List<CustomersWithCanceledDocumentsData>();

            try
            {
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    if (data != null)
                    {
                        CustomersWithCanceledDocumentsData value;
                        DataRow dr = data.Rows[i];

                        value = new CustomersWithCanceledDocumentsData();

                        ////**1 READ ALL THE COLUMNS OF THE REPORT TO GET THE INFORMATION
                        if (!dr.IsNull("EntityKeyId"))
                        {
                            value.EntityKeyId = dr["EntityKeyId"].ToString();
                        }
                        if (!dr.IsNull("EntityDescription"))
                        {
                            value.EntityName = dr["EntityDescription"].ToString();
                        }
                        if (!dr.IsNull("EntityVat"))
                        {
                            value.Vat = dr["EntityVat"].ToString();
                        }
                        if (!dr.IsNull("EntitySalesMan"))
                        {
                            // Converted through its string form, so a non-integer value makes
                            // Convert.ToInt32 throw FormatException.
                            value.EntitySalesMan = Convert.ToInt32(dr["EntitySalesMan"].ToString());
                        }
                        if (!dr.IsNull("EntitySalesManName"))
                        {
                            value.EntitySalesManName = dr["EntitySalesManName"].ToString();
                        }
                        if (!dr.IsNull("Total"))
                        {
                            // The query's Total, the summed ca.Total amounts, is stored as
                            // Balance; the Period properties below hold due values instead.
                            value.Balance = Convert.ToDecimal(dr["Total"].ToString());
                        }
                        if (!dr.IsNull("Unexpired"))
                        {
                            // Unexpired is the query's alias for Period0, the amounts not yet due.
                            value.Unexpired = Convert.ToDecimal(dr["Unexpired"].ToString());
                        }
                        if (!dr.IsNull("Period1"))
                        {
                            value.Period1 = Convert.ToDecimal(dr["Period1"].ToString());
                        }
                        if (!dr.IsNull("Period2"))
                        {
                            value.Period2 = Convert.ToDecimal(dr["Period2"].ToString());
                        }
                        if (!dr.IsNull("Period3"))
                        {
                            value.Period3 = Convert.ToDecimal(dr["Period3"].ToString());
                        }
                        if (!dr.IsNull("Period4"))
                        {
                            value.Period4 = Convert.ToDecimal(dr["Period4"].ToString());
                        }
                        //**1 END

                        ////ADD THE VALUES TO THE LIST
                        results.Add(value);

                        value = null;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return results;
        }

        #endregion

        #region IReport

        public override void Refresh()
        {
            // GetQuery is rebuilt on every call, so the buckets are measured from the day Refresh
            // runs.
            var values = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

            // On a null result the previous _values are kept, not cleared.
            if (values != null)
            {
                this._values = (List<CustomersWithCanceledDocumentsData>)GetValuesFromDataTable(values);
            }

            // Raised even when the query returned null, so a listener can't assume the values
            // changed.
            if (this.ReportRefreshed != null)
            {
                this.ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The cast needs a List&lt;CustomersWithCanceledDocumentsData&gt;; any other IList throws
        /// InvalidCastException. The list is kept by reference, so later changes by the caller show
        /// through Values.
        /// </summary>
        public override void SetValues(IList values)
        {
            this._values = (List<CustomersWithCanceledDocumentsData>)values;
        }

        #endregion

        #region IReportDefinition

        public override String ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        public override ObservableCollection<Column> Columns
        {
            get { return this._columns; }
        }

        public override String Name
        {
            get
            {
                // Looked up on every read, using the same id as the ClassTranslation attribute.
                return Language.Translate(37818);
            }
        }

        public override IList Values
        {
            // Returns the stored list itself, not a copy.
            get { return this._values; }
        }

        public override Type ValuesType
        {
            get { return typeof(CustomersWithCanceledDocumentsData); }
        }

        /// <summary>
        /// Constant identifier, the same for every instance of this report.
        /// </summary>
        public override String ReportGuid
        {
            get { return "F70ACF3F-47A6-484D-8ECE-37DCD4EA3EFF"; }
        }

        #endregion
    }
}
